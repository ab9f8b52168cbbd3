using System;
using System.Runtime.InteropServices;

namespace BELROREL.ServiceBus.Controller
{
    /// <summary>
    /// Description:
    /// 消息总线客户端类的基本接口，此处定义一般客户端的相关方法
    /// </summary>
    public interface iClient
    {
        /// <summary>
        /// 尝试用TCP/IP协议连接一个服务器地址
        /// 采用本接口方法连接时，请注意其生命周期事件的变化
        /// </summary>
        /// <param name="IPAddress">IP地址，若采用内置的默认IP服务器则是127.0.0.1</param>
        void ConnectTo(string IPAddress);
        /// <summary>
        /// 得到当前IP地址
        /// </summary>
        /// <returns>IP字符串</returns>
        string GetConnectIPAddress();
        /// <summary>
        /// 设置源标记字符串，标记当前客户端，才能与其它的对象区分通讯目的地
        /// 相同源ID的客户端不能同时连接到一个服务器地址，最好采用唯一字符串
        /// </summary>
        /// <param name="SourceID">字符串，如"AASDFADFS"，不能采用系统名称如@ACK等</param>
        void SetSourceID(string SourceID);
        /// <summary>
        /// 采用安全方式设置源标记字符串，如果该ID已經存在，会自动添加后缀
        /// </summary>
        /// <param name="SourceID">字符串，如"AASDFADFS"，不能采用系统名称如@ACK等</param>
        /// <returns>成功则返回实际使用的SourceID</returns>
        string SetUniqueSourceID(string SourceID);
        /// <summary>
        /// 得到标记字符串，和相关的SourceID方法配套使用
        /// </summary>
        /// <returns>SourceID字符串</returns>
        string GetSourceID();
        /// <summary>
        /// 设置Socket通讯包是否立即发出，(是否等12个字符填满后技术发出)
        /// 该方法必须在Connect方法之后调用
        /// </summary>
        /// <param name="bSet">是否设置</param>
        /// <returns>是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetTcpNoDelay([MarshalAs(UnmanagedType.U1)] bool bSet);
        /// <summary>
        /// 设置内部参数
        /// </summary>
        /// <param name="COmmand">BELROREL.SOD.Controller自定义命令ID</param>
        /// <param name="Key">文本Key</param>
        /// <param name="Value">文本Value</param>
        /// <returns>成功则返回真，否则返回假</returns>
        [return: MarshalAs(UnmanagedType.U1)]        
        bool BUSSetting(UInt32 COmmand, string Key, string Value);
    }

}
