/*
 * The exception type the preference nodes use to wrap storage failures, keeping the cause as
 * InnerException, with the four standard exception constructors.
 */
namespace Nap;

using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

[Serializable]
public class PreferencesStorageException : System.ApplicationException
{
    public PreferencesStorageException() { }
    public PreferencesStorageException(string message) : base(message) { }
    public PreferencesStorageException(string message, Exception inner) : base(message, inner) { }
    public PreferencesStorageException(SerializationInfo info, StreamingContext context) : base(info, context) { }
}
