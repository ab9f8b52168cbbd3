using System;

namespace BELROREL.ServiceBus.Controller
{
    /// <summary>
    /// Description:
    /// 可接收包含BLOB数据的消息的接口
    /// </summary>
    public interface iBLOBReceiver :iMessageReceiver
    {
        /// <summary>
        /// 设置BLOB消息的委托，当消息到达时该委托被调用
        /// </summary>
        /// <param name="Command">相关的命令ID</param>
        /// <param name="Handler">委托</param>
         void OnBLOB(uint Command, EventHandler<EventArgs_BUSBLOB> Handler);
    }

}
