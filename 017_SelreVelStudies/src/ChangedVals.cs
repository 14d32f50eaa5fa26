/*
 * Reports which parts of a bar changed as bit flags, so several changes can be combined in one
 * value.
 */
using System;

namespace SelreVel.Studies
{
    [Flags]
    public enum ChangedVals
    {
        /// <summary>
        /// At -1 every bit is set, so a flag test for any single change also succeeds on ERROR;
        /// check for it first.
        /// </summary>
        ERROR = -1,
        NO_CHANGE = 0,

        /// <summary>
        /// Each change uses a distinct bit, so HIGH_CHANGED | CLOSE_CHANGED gives 0x12 and both can
        /// be tested apart.
        /// </summary>
        NEW_BAR_ADDED = 1,
        HIGH_CHANGED = 2,
        LOW_CHANGED = 4,
        OPEN_CHANGED = 8,
        CLOSE_CHANGED = 0x10,
        DIRECTION_CHANGED = 0x20,
        HAVE_MORE_DATA = 0x40,
    }
}
