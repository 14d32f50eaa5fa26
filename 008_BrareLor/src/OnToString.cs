/*
 * Callback whose ref parameter lets the handler replace the caller's string.
 */
using System;

namespace BrareLor
{
    public delegate void OnToString(ref String str, object obj);
}
