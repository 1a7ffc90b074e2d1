using System;
using System.IO;
using System.Net;
using System.ComponentModel;

namespace Mirorel.File
{
    /// <summary>
    /// 携带文件url,保存地址和自定义(userstate)状态的下载预准备事件
    /// </summary>
    public class DownloadPreparingEventArgs : EventArgs
    {
        /// <summary>
        /// 文件下载地址
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// 文件保存绝对路径
        /// </summary>
        public string NewFile { get; private set; }

        /// <summary>
        /// 用户自定义状态
        /// </summary>
        public Object UserState { get; private set; }

        /// <summary>
        /// 初始化DownloadPreparingEventArgs类的新实例
        /// </summary>
        /// <param name="url">文件下载地址</param>
        /// <param name="newFile">文件保存绝对路径</param>
        /// <param name="userState">用户自定义状态</param>
        public DownloadPreparingEventArgs(string url, string newFile, Object userState)
        {
            Url = url;
            NewFile = newFile;
            UserState = userState;
        }
    }

    /// <summary>
    /// 携带文件url,保存地址,自定义(userstate)状态和下载进度百分比的下载进度改变事件
    /// </summary>
    public class DownloadProgressChangedEventArgs : ProgressChangedEventArgs
    {
        /// <summary>
        /// 文件下载地址
        /// </summary>
        public string Url { get; private set; } 

        /// <summary>
        /// 文件保存绝对路径
        /// </summary>
        public string NewFile { get; private set; } 

        /// <summary>
        /// 初始化DownloadProgressChangedEventArgs类的新实例
        /// </summary>
        /// <param name="url">文件下载地址</param>
        /// <param name="newFile">文件保存绝对路径</param>
        /// <param name="userState">用户自定义状态</param>
        /// <param name="progress">下载进度,1~100</param>
        public DownloadProgressChangedEventArgs(string url, string newFile, object userState, int progress)
            :
            base(progress, userState)
        {
            // UserState and ProgressPercentage come from the base class.
            Url = url;       
            NewFile = newFile;
        }
    }

    /// <summary>
    /// 携带文件url,保存地址,自定义(userstate)状态和下载成功结束信息的下载结束事件
    /// </summary>
    public class DownloadCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// 文件下载用时
        /// </summary>
        public TimeSpan Time { get; private set; }

       /// <summary>
        /// 文件下载地址
        /// </summary>
        public string Url { get; private set; } 

        /// <summary>
        /// 文件保存绝对路径
        /// </summary>
        public string NewFile { get; private set; }

        /// <summary>
        /// 文件长度
        /// </summary>
        public int Size { get; private set; } 

        /// <summary>
        /// Size is never set here, so it stays 0.
        /// </summary>
        public DownloadCompletedEventArgs(string url, string newFile, object userState, bool iscancelled, TimeSpan time, Exception ex)
            :
            base(ex, iscancelled, userState)
        {
            // Time is the elapsed download duration supplied by the caller.
            Time = time;
            Url = url;
            NewFile = newFile;
        }
    }
}
