/*
 * Defines an internal exception type with the usual four constructors, including the protected one
 * that restores state from serialization data for the Serializable type.
 */
using System;
using System.Runtime.Serialization;

namespace Ixriren.HumanResources.GotoPayroll.Entities
{
  [Serializable]
  internal class AccessException : Exception
    {
    public AccessException()
    {
    }

    public AccessException(string message) : base(message)
    {
    }

    public AccessException(string message, Exception innerException) : base(message, innerException)
    {
    }

    protected AccessException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
    }
}
