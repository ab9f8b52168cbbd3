using System;
using System.Runtime.InteropServices;

namespace BELROREL.ServiceBus.Controller
{
    /// <summary>
    /// Description:
    /// 只能传递文本消息的消息客户端，其一般继承iClient类
    /// </summary>
    public interface iMessageClient : iClient
    {
        /// <summary>
        /// 获取指定源ID是否在线
        /// 该过程从总线上确认，而非仅仅依靠内存中是否存在该成功
        /// </summary>
        /// <param name="TargetID">源标记</param>
        /// <returns>返回是否指定源是否在线</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsOnline(string TargetID);
        /// <summary>
        /// 发送消息给服务器
        /// 该方法是同步方法，只有得到对方确认返回，或超时返回才能继续运行
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="Message">消息的文本</param>
        /// <param name="AckMessage">返回消息</param>
        /// <param name="msTimeOut">容许的超时时间，单位毫秒</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Send(string TargetID, UInt32 Command, string Message, ref string AckMessage,int msTimeOut);
        /// <summary>
        /// 发送消息给服务器
        /// 该方法是同步方法，只有得到对方确认返回，或超时返回才能继续运行
        /// 不关心对方返回的信息
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="Message">消息的文本</param>
        /// <param name="msTimeOut">容许的超时时间，单位毫秒</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Send(string TargetID, UInt32 Command, string Message,  int msTimeOut);
        /// <summary>
        /// 发送消息给服务器
        /// 该方法是同步方法，只有得到对方确认返回，或超时返回才能继续运行
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="Message">消息的文本</param>
        /// <param name="AckMessage">返回消息</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Send(string TargetID, UInt32 Command, string Message, ref string AckMessage);
        /// <summary>
        /// 发送消息给服务器
        /// 该方法是同步方法，只有得到对方确认返回，或超时返回才能继续运行
        /// 不关心对方的返回消息
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="Message">消息的文本</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Send(string TargetID, UInt32 Command, string Message);
        /// <summary>
        /// 发送消息给服务器
        /// 该方法立即返回，不等待得到对方的确认后返回，也不关心对方是否已收到
        /// </summary>
        /// <param name="TargetID">目标SourceID，该ID必须是在线的否则产生异常</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="Message">消息的文本</param>
        /// <returns>返回操作是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Post(string TargetID, UInt32 Command, string Message);
        /// <summary>
        /// 发送消息给服务器
        /// 只是发送，不必附带 FromID，因为服务器是采用当前发送端的SourceID做为标记的
        /// 该方法用于服务器之间发送消息效率较高，其用于其它端发送也不会出现错误
        /// </summary>
        /// <param name="TargetID">实际要接收处理的SourceID</param>
        /// <param name="Command">命令ID，就像邮件地址一样，只有订阅了相同地址的对象才可以收到消息</param>
        /// <param name="Message">消息文本</param>
        /// <returns>是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Forward(string TargetID, UInt32 Command, string Message);
    }
}
