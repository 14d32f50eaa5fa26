/*
 * Derives short text identities for assemblies and application domains from their security
 * evidence. When no usable evidence exists, it falls back to a Base32 hash of a location string.
 * GetDomainIdentity supplies part of the registry key path of RegistryPreferencesNode.
 * GetNearestCallingAssembly finds the first assembly outside this library on the call stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Policy;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Nap.Util
{
    /// <summary>
    /// Util.Isolator: Utility class supplying just functions
    /// for determining identity of calling entity.
    /// </summary>
    public class Isolator
    {
        /// <summary>
        /// Scans evidence in enumeration order. Publisher or StrongName ends the scan at once. Url
        /// only records a name and keeps looking, so a later Publisher or StrongName replaces it
        /// and a later Url overwrites an earlier one.
        /// </summary>
        public static String GetAssemblyIdentity(Assembly assembly)
        {
            String identity = null;

            IEnumerator e = assembly.Evidence.GetEnumerator();
            while (e.MoveNext())
            {
                Object o = e.Current;

                if (o is Publisher)
                {
                    X509Certificate cert = ((Publisher)o).Certificate;
                    identity = "Publisher." + Base32.ToBase32String(cert.GetCertHash());
                    break;
                }
                else if (o is StrongName)
                {
                    // Only the major version enters the hash input, so versions 2.0 and 2.7 with
                    // the same name and key give the same identity.
                    StrongName sn = (StrongName)o;
                    StringBuilder hashInput = new StringBuilder(sn.Name);
                    hashInput.Append(sn.PublicKey.ToString());
                    hashInput.Append(sn.Version.Major);
                    identity = "StrongName." + Base32.GetBase32Hash(hashInput.ToString());
                    break;
                }
                else if (o is Url)
                {
                    identity = Path.GetFileNameWithoutExtension(((Url)o).Value);
                }
            }
            if (identity == null)
            {
                identity = Base32.GetBase32Hash(assembly.EscapedCodeBase);
            }
            return identity;
        }

        /// <summary>
        /// Frame 0 is this method, which lies in the executing assembly, so the loop returns the
        /// assembly of the first frame from another assembly. If every frame belongs to this
        /// assembly, the executing assembly itself is returned.
        /// </summary>
        public static Assembly GetNearestCallingAssembly()
        {
            Assembly current = Assembly.GetExecutingAssembly();
            Assembly caller = current;

            StackTrace stackTrace = new StackTrace();
            int numOfFrames = stackTrace.FrameCount;
            for (int i = 0; i < numOfFrames; i++)
            {
                Assembly stackFrameAssembly = stackTrace.GetFrame(i).GetMethod().ReflectedType.Assembly;
                if (!stackFrameAssembly.FullName.Equals(current.FullName))
                {
                    caller = stackFrameAssembly;
                    break;
                }
            }

            return caller;
        }

        public static String GetDomainIdentity(AppDomain appDomain)
        {
            String identity = null;

            IEnumerator e = appDomain.Evidence.GetEnumerator();
            while (e.MoveNext())
            {
                Object o = e.Current;

                // Only Url evidence counts here, and the last one found wins. Without any Url, the
                // hash of the domain's ToString text is used.
                if (o is Url)
                {
                    identity = Path.GetFileNameWithoutExtension(((Url)o).Value);
                }
            }
            if (identity == null)
            {
                identity = Base32.GetBase32Hash(appDomain.ToString());
            }
            return identity;
        }

        public Isolator() {}
    }
}
