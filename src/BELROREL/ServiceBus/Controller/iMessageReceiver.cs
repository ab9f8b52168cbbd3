using System;
using System.Runtime.InteropServices;

namespace BELROREL.ServiceBus.Controller
{
    /// <summary>
    /// Description:
    /// 只能接收文本消息的消息接口
    /// </summary>
    public interface iMessageReceiver
    {
        /// <summary>
        /// 订阅某个命令消息，并设置可能超时时间(但最好不要调用，因为Console.Readline会顿住)
        /// </summary>
        /// <param name="Command">关心的命令ID</param>
        /// <param name="msTimeOut">超时时间，单位毫秒</param>
        /// <returns>返回订阅是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Subscribe(uint Command, int msTimeOut);
        /// <summary>
        /// 订阅某个命令消息，但消息总线永远不会超时返回
        /// </summary>
        /// <param name="Command">关心的命令ID</param>
        /// <returns>返回订阅是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Subscribe(uint Command);
        /// <summary>
        /// 开始等待，该方法也会手工退出
        /// 开始等待的方法必须放置在线程中，其会在内部一直处理消息，直到StopWait方法被调用
        /// </summary>
        void StartWait();
        /// <summary>
        /// 停止等待
        /// </summary>
        void StopWait();
        /// <summary>
        /// 设置消息的委托，当消息到达时该委托被调用
        /// </summary>
        /// <param name="Command">相关的命令ID</param>
        /// <param name="Handler">委托</param>
        void OnMessage(uint Command, EventHandler<EventArgs_BUSMessage> Handler);
    }
}
