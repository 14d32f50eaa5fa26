/*
 * Keeps one FormulaManager per CoreMain, created on the first request and returned again for later
 * requests with the same key. Instance creates the shared object lazily. The lookup-or-create step
 * runs under a lock, so concurrent calls on that instance cannot add two managers for one key.
 */
using System.Collections.Generic;

using SelreVel.Core.API.Main;

namespace SelreVel.Formulas
{
    public class InstanceManager
    {
        static InstanceManager instance;

        Dictionary<CoreMain, FormulaManager> dictionary = new Dictionary<CoreMain, FormulaManager>();
        InstanceManager()
        {
        }
        public static InstanceManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new InstanceManager();
                return instance;
            }
        }
        public FormulaManager GetFormulaManager(CoreMain coreMain)
        {
            lock (this)
            {
                FormulaManager e;

                if (!dictionary.TryGetValue(coreMain, out e))
                {
                    e = new FormulaManager(coreMain);
                    dictionary.Add(coreMain, e);
                }
                return e;
            }
        }
    }
}
