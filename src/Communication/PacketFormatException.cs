/*
 * Exception type for malformed packet data, offering the four standard exception constructors,
 * including the protected one used for serialization.
 */
namespace Norremex.Communication
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;

    public class PacketFormatException : Exception, ISerializable
    {
        /// <summary>
        /// With no message given, the base message is fixed to "Packet IsNot Format.". The other
        /// constructors pass the caller's text and optional inner exception straight to Exception.
        /// </summary>
        public PacketFormatException()
            : base("Packet IsNot Format.")
        {
        }

        public PacketFormatException(string message)
            : base(message)
        {
        }

        protected PacketFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public PacketFormatException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
