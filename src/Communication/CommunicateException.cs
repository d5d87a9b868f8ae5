using System;
using System.Runtime.Serialization;

namespace Norremex.Communication
{
    /// <summary>
    /// Raised for communication errors. Without a message it uses "Packet IsNot Format.".
    /// </summary>
    public class CommunicateException : Exception, ISerializable
    {
        #region Constructors

        /// <summary>
        /// 使用系統預設訊息資訊初始化一個CommunicateException類別的新實體。
        /// </summary>
        public CommunicateException()
            : base("Packet IsNot Format.")
        {
        }


        /// <summary>
        /// 使用指定的訊息資訊初始化一個CommunicateException類別的新實體。
        /// </summary>
        /// <param name="message">發生例外狀況的具體資訊。</param>
        public CommunicateException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// 使用指定的訊息資訊初始化一個CommunicateException類別的新實體。
        /// </summary>
        /// <param name="message">發生例外狀況的具體資訊。</param>
        /// <param name="inner">
        /// 在有內部例外狀況時，是參考到內部例外狀況的參考。
        /// 若沒有指定內部例外狀況，則為null參考。
        /// </param>
        public CommunicateException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// 透過serialization使用指定的訊息資訊初始化一個CommunicateException類別的新實體。
        /// </summary>
        /// <param name="info">
        /// 一個SerializationInfo包含了一個範圍內的物件的相關資訊
        /// 被serialization或deserialization程序使用。
        /// </param>
        /// <param name="context">包含來源或目的充滿了所有serialization context的範圍內的資訊。</param>
        protected CommunicateException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
