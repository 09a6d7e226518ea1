/*
 * Signals a key that is already present. It derives from KeyNotFoundException, so catch blocks for
 * that type also catch it. The parameterless form uses DefaultMessage, and the protected
 * constructor lets serialization rebuild the exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NicoNico.Exceptions
{
    /// <summary>
    /// 引数キー名の要素が既に存在した場合に発生する例外です。
    /// </summary>
    [Serializable]
    public class KeyConflictException : KeyNotFoundException
    {
        private const string DefaultMessage = "このキーは既にオブジェクトに存在しています。";

        public KeyConflictException()
            : base(DefaultMessage)
        { }
        public KeyConflictException(string message)
            : base(message)
        { }
        public KeyConflictException(string message, Exception innerException)
            : base(message, innerException)
        { }
        protected KeyConflictException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
