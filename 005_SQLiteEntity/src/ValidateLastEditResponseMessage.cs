/*
 * Reply to the last-edit check, listing the symbols to clear. The list starts empty rather than
 * null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SQLiteEntity
{
    public class ValidateLastEditResponseMessage : TSSResponseMessage
    {
        // Clear symbols 
        public List<String> ClearSymbols;

        // Constructor
        public ValidateLastEditResponseMessage() : base()
        {
            ClearSymbols = new List<string>();
        }
    }
}
