using System;
using System.Runtime.InteropServices;

namespace BELROREL.ServiceBus.Controller
{
    /// <summary>
    /// Description:
    /// 可承载BLOB数据的消息客户端接口
    /// </summary>
    public interface iBLOBClient : iMessageClient
    {
        /// <summary>
        /// 发送可承载BLOB的消息给目标
        /// 该方法是同步方法，只有得到对方确认返回，或超时返回才能继续运行
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="Message">消息的文本</param>
        /// <param name="BLOB">BLOB数据，该数据附带在消息文本之后</param>
        /// <param name="AckMessage">返回消息</param>
        /// <param name="AckBLOB">返回BLOB数据</param>
        /// <param name="msTimeOut">容许的超时时间，单位毫秒</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SendBLOB(string TargetID, UInt32 Command, string Message, Byte[] BLOB,ref string AckMessage, ref Byte[] AckBLOB, int msTimeOut);
        /// <summary>
        /// 与上面一样，只不过采用内置的默认超时时间（5秒）
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="Message">消息的文本</param>
        /// <param name="BLOB">BLOB数据，该数据附带在消息文本之后</param>
        /// <param name="AckMessage">返回消息</param>
        /// <param name="AckBLOB">返回BLOB数据</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SendBLOB(string TargetID, UInt32 Command, string Message, Byte[] BLOB, ref string AckMessage, ref Byte[] AckBLOB);
        /// <summary>
        /// 与上面一样，只不过对方不会返回BLOB数据
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="Message">消息的文本</param>
        /// <param name="BLOB">BLOB数据，该数据附带在消息文本之后</param>
        /// <param name="AckMessage">返回消息</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SendBLOB(string TargetID, UInt32 Command, string Message, Byte[] BLOB, ref string AckMessage);
        /// <summary>
        /// 与上面一样，只不过对方不返回文本消息
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="Message">消息的文本</param>
        /// <param name="BLOB">BLOB数据，该数据附带在消息文本之后</param>
        /// <param name="AckBLOB">返回BLOB数据</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SendBLOB(string TargetID, UInt32 Command, string Message, Byte[] BLOB, ref Byte[] AckBLOB);
        /// <summary>
        /// 与上面一样，只不过对方不会有文本与BLOB返回
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="Message">消息的文本</param>
        /// <param name="BLOB">BLOB数据，该数据附带在消息文本之后</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SendBLOB(string TargetID, UInt32 Command, string Message, Byte[] BLOB);
        /// <summary>
        /// 发送可承载BLOB的消息给目标
        /// 该方法是同步方法，只有得到对方确认返回，或超时返回才能继续运行
        /// 只不过没有文本信息
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="BLOB">BLOB数据，该数据附带在消息文本之后</param>
        /// <param name="AckBLOB">返回BLOB</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SendBLOB(string TargetID, UInt32 Command, Byte[] BLOB, ref Byte[] AckBLOB);
        /// <summary>
        /// 发送可承载BLOB的消息给目标
        /// 该方法是同步方法，只有得到对方确认返回，或超时返回才能继续运行
        /// 只不过没有文本信息，也无返回数据
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="BLOB">BLOB数据，该数据附带在消息文本之后</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SendBLOB(string TargetID, UInt32 Command, Byte[] BLOB);
        /// <summary>
        /// 发送可承载BLOB的消息给目标
        /// 该方法立即返回，不等待得到对方的确认后返回，也不关心对方是否已收到
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="Message">消息的文本</param>
        /// <param name="BLOB">BLOB数据，该数据附带在消息文本之后</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool PostBLOB(string TargetID, UInt32 Command, string Message, Byte[] BLOB);
        /// <summary>
        /// 发送可承载BLOB的消息给目标
        /// 该方法立即返回，不等待得到对方的确认后返回，也不关心对方是否已收到
        /// 不承载文本信息
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="BLOB">BLOB数据，该数据附带在消息文本之后</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool PostBLOB(string TargetID, UInt32 Command, Byte[] BLOB);
    }
}
