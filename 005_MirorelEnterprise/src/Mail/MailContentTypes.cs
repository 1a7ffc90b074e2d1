namespace Mirorel.Enterprise.Mail
{
    /// <summary>
    /// 邮件内容类型
    /// </summary>
    public sealed class MailContentTypes
    {
        /// <summary>
        /// HTML格式
        /// </summary>
        public const string HTML = "html";

        /// <summary>
        /// 非HTML格式
        /// </summary>
        public const string Plain = "plain";

        /// <summary>
        /// 多格式
        /// </summary>
        public const string Multipart = "multipart";
    }
}
