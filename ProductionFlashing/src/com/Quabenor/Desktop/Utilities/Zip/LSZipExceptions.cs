/*
 * Defines the exceptions for the zip utilities: LSZipException as the common base, with
 * InvalidCrcException and InvalidZipFileFormatException derived from it, so one catch of the base
 * covers both.
 */
using System;
using System.Runtime.Serialization;

namespace com.Quabenor.Desktop.Utilities.Zip
{
    /**
     * LSZipException class.
     * 
     * This is a global class containing no specific functionality. Any number of exception classes can
     * derive from LSZipException to define more specific errors relating to the Zip APIs.
     * 
     */
    [Serializable]
    public class LSZipException : Exception
    {
        public LSZipException()
        {
        }
        public LSZipException(string message)
            : base(message)
        {
        }
        public LSZipException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Deserialization constructor that a [Serializable] exception needs to be rebuilt from
        /// SerializationInfo; each derived class chains to it through its own protected version.
        /// </summary>
        protected LSZipException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
    /**
    * InvalidCrcException class.
    */
    [Serializable]
    public class InvalidCrcException : LSZipException
    {
        /// <summary>
        /// Adds no members; callers tell it apart only by its type.
        /// </summary>
        public InvalidCrcException()
        {
        }
        public InvalidCrcException(string message)
            : base(message)
        {
        }
        public InvalidCrcException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected InvalidCrcException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }

    /**
    * InvalidZipFileFormatException.
    */
    [Serializable]
    public class InvalidZipFileFormatException : LSZipException
    {
        /// <summary>
        /// Same four constructors as its sibling, each passing straight through to LSZipException.
        /// </summary>
        public InvalidZipFileFormatException()
        {
        }
        public InvalidZipFileFormatException(string message) : base(message)
        {
        }
        public InvalidZipFileFormatException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected InvalidZipFileFormatException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo,streamingContext)
        {
        }
    }
}
