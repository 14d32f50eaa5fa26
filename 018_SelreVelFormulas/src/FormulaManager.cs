/*
 * Keeps the in-memory set of user formulas and formula studies, follows the core's connection
 * state, and saves or removes them through a FormulaIO. When a CONNECTION event reports READY, a
 * worker thread clears both name-keyed dictionaries and builds a new FormulaIO. Leaving READY
 * aborts that thread and drops the FormulaIO, so the methods that save or remove need a ready
 * connection first. Formulas and studies share one name space guarded by lockObj, and lookups hand
 * back copies or snapshots taken under that lock. Updates change the shared script objects, save
 * them, then reset every live FormulaEngine and raise FormulasChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelreVel.Formulas.Models;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.GlobalEvent;
using SelreVel.Core.API.Main;
using SelreVel.Studies;

namespace SelreVel.Formulas
{
    public class FormulaManager
    {
        private CoreMain coreMain;
        /// <summary>
        /// Last connection state received, used to ignore a repeated CONNECTION event that carries
        /// the same state.
        /// </summary>
        private ConnectionInfo.ConState conState;
        /// <summary>
        /// True only while the last state was READY; the loader thread is started or stopped only
        /// when this flag flips.
        /// </summary>
        private bool isConnected;
        private System.Threading.Thread thread;
        /// <summary>
        /// Guards formulas and formulaStudies, which are touched both by the loader thread and by
        /// outside callers.
        /// </summary>
        private object lockObj;
        /// <summary>
        /// Set by LoadFormulas on the loader thread and cleared by StopThread, so it stays null
        /// until the first READY state.
        /// </summary>
        private FormulaIO formulaIO;
        private FormulaRuntime runtime;
        /// <summary>
        /// Built-in sample scripts filled by LoadStoredFormulas; they are kept apart from the
        /// name-checked dictionaries.
        /// </summary>
        private List<FormulaScript> storedFormulas = new List<FormulaScript>();
        private Dictionary<String, FormulaStudyScript> formulaStudies = new Dictionary<string, FormulaStudyScript>();
        private Dictionary<String, FormulaScript> formulas = new Dictionary<String, FormulaScript>();
        /// <summary>
        /// Weak references, so registering an engine does not keep it alive; entries whose engine
        /// was collected are pruned on unregister and on reset.
        /// </summary>
        private List<WeakReference> engines = new List<WeakReference>();

        public event EventHandler FormulasChanged;

        /// <summary>
        /// The core's own manager, made by UberMgr through reflection once the core has started.
        /// </summary>
        private FormulaManager() : this(UberMgr.Instance.CoreMain)
        {
        }

        public FormulaManager(CoreMain coreMain)
        {
            this.coreMain = coreMain;
            this.lockObj = new object();
            // OnConnectionChanged receives the new ConState as its parameter object, and
            // connection changes are what drive loading from here on.
            coreMain.GlobalEvents.Register(null, GlobalEvents.EventVals.CONNECTION, new Core.API.Util.DQDelegateOld(OnConnectionChanged));
            runtime = new FormulaRuntime();
            LoadStoredFormulas();
        }

        private void OnConnectionChanged(object sender, object parms)
        {
            ConnectionInfo.ConState cs = (ConnectionInfo.ConState)parms;

            if (conState == cs)
                return;

            conState = cs;

            // Only READY counts as connected, so a move between two other states updates conState
            // but neither starts nor stops the thread.
            bool connected = cs == ConnectionInfo.ConState.READY ? true : false;

            if (isConnected != connected)
            {
                isConnected = connected;
                if (connected)
                {
                    StartThread();
                }
                else
                {
                    StopThread();
                }
            }
        }

        private void StartThread()
        {
            // An earlier loader is stopped first, so this path never leaves two loaders running.
            if (thread != null)
                StopThread();
            thread = new System.Threading.Thread(LoadFormulas);
            thread.Start();
        }

        private void StopThread()
        {
            if (thread != null)
            {
                if (thread.IsAlive)
                    thread.Abort();
                // With formulaIO cleared, save and remove calls made after a disconnect find no
                // FormulaIO until the next READY.
                formulaIO = null;
                thread = null;
            }
        }

        private void LoadFormulas()
        {
            // Both dictionaries are emptied under one lock before the new FormulaIO is built.
            lock (lockObj)
            {
                formulas.Clear();
                formulaStudies.Clear();
            }
            this.formulaIO = new FormulaIO(this, coreMain.FileSystem);
        }

        internal CoreMain CoreMain
        {
            get { return this.coreMain; }
        }

        public FormulaRuntime Runtime
        {
            get { return this.runtime; }
        }

        public List<FormulaScript> StoredFormulas
        {
            // Returns the live list itself, not a copy.
            get { return this.storedFormulas; }
        }

        public List<FormulaScript> Formulas
        {
            // ToList under the lock gives a snapshot, so callers can iterate it while the
            // dictionary changes.
            get { lock (lockObj) { return formulas.Values.ToList(); } }
        }

        public List<FormulaScript> FormulaStudies
        {
            get { lock (lockObj) { return formulaStudies.Values.ToList<FormulaScript>(); } }
        }

        internal void RegisterEngine(FormulaEngine engine)
        {
            // No duplicate check; registering the same engine twice adds two entries.
            engines.Add(new WeakReference(engine));
        }

        internal void UnregisterEngine(FormulaEngine engine)
        {
            // Walks backwards so RemoveAt does not shift entries still to be visited; collected
            // engines are dropped along the way.
            for (int i = engines.Count - 1; i >= 0; i--)
            {
                FormulaEngine formulaEngine = (FormulaEngine)engines[i].Target;
                if (formulaEngine == null || formulaEngine == engine)
                {
                    engines.RemoveAt(i);
                }
            }
        }

        private void ResetEngines()
        {
            // Live engines are first gathered into array, so Reset runs only after the walk over
            // engines has finished.
            FormulaEngine[] array = new FormulaEngine[engines.Count];
            int count = 0;

            for (int i = engines.Count - 1; i >= 0; i--)
            {
                FormulaEngine formulaEngine = (FormulaEngine)engines[i].Target;
                if (formulaEngine == null)
                {
                    engines.RemoveAt(i);
                }
                else
                {
                    array[count] = formulaEngine;
                    count++;
                }
            }
            for (int i = 0; i < count; i++)
            {
                array[i].Reset();
            }

            // Raised only after every live engine's Reset call has returned.
            if (FormulasChanged != null)
            {
                FormulasChanged(this, EventArgs.Empty);
            }
        }

        internal void ShowAlertMsg(string msg, int timeout)
        {
            coreMain.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new AlertMsgEventArgs(msg, timeout, false));
        }

        public Boolean CheckFormulaName(string name)
        {
            lock (lockObj)
            {
                // A name is free only if neither dictionary holds it, so a formula and a study can
                // never share one; the default comparer is case-sensitive, so "Avg" and "avg" are
                // distinct.
                return ((!formulas.ContainsKey(name) && !formulaStudies.ContainsKey(name)));
            }
        }

        public void AddFormula(string name, string code)
        {
            FormulaScript formula = new FormulaScript();
            formula.Name = name;
            formula.Code = code;
            // The in-memory add runs first, so a blank or taken name throws before anything is
            // saved.
            AddFormula(formula);
            formulaIO.SaveFormula(formula);
        }

        public void AddFormula(FormulaScript formula)
        {
            if (formula == null)
            {
                throw new ArgumentException("Formula is missing.");
            }
            if (string.IsNullOrWhiteSpace(formula.Name))
            {
                throw new ArgumentException("Formula name is missing.");
            }
            // The name check and the insert run under one lock.
            lock (lockObj)
            {
                // CheckFormulaName takes lockObj again; C# locks are reentrant for the owning
                // thread, so this does not block.
                if (!CheckFormulaName(formula.Name))
                {
                    throw new ArgumentException("Formula name already exists.");
                }
                formulas.Add(formula.Name, formula);
            }
        }

        public void CompileFormula(string formula)
        {
            if (formula == null)
            {
                throw new ArgumentException("Formula is missing.");
            }
            runtime.Compile(formula);
        }

        public FormulaScript GetFormulaScript(string name)
        {
            FormulaScript formula = null;
            lock (lockObj)
            {
                formulas.TryGetValue(name, out formula);
            }
            return formula;
        }

        public Formula GetFormula(string name)
        {
            // A missing name yields an empty Formula rather than null.
            Formula fo = new Formula();
            FormulaScript f = null;
            lock (lockObj)
            {
                if (formulas.TryGetValue(name, out f))
                {
                    fo.Name = f.Name;
                    fo.Code = f.Code;
                }
            }
            return fo;
        }

        public void RemoveFormula(string name)
        {
            lock (lockObj)
            {
                if (formulas.ContainsKey(name))
                {
                    formulas.Remove(name);
                }
            }
            // The saved copy is removed even when the name was not in memory.
            formulaIO.RemoveFormula(name);
        }

        public void UpdateFormula(string name, string code)
        {
            FormulaScript formula = null;
            bool found;
            lock (lockObj)
            {
                found = formulas.TryGetValue(name, out formula);
            }
            if (found)
            {
                // The object in the dictionary is edited outside the lock, so everything holding
                // that FormulaScript sees the new code.
                formula.Code = code;
                formulaIO.SaveFormula(formula);
                // Saving, resetting and the FormulasChanged event happen only when the name was
                // found; an unknown name does nothing.
                ResetEngines();
            }
        }

        public void AddFormulaStudy(string name, Boolean overlay, string code)
        {
            Formulas.Models.FormulaData fo = new FormulaData();
            fo.Name = name;
            fo.Code = code;
            fo.Overlay = overlay;
            // As with AddFormula, the in-memory add can throw before SaveStudy runs.
            AddFormulaStudy(fo);
            formulaIO.SaveStudy(fo);
        }

        public void AddFormulaStudy(Formulas.Models.FormulaData data)
        {
            if (data == null)
            {
                throw new ArgumentException("Formula is missing.");
            }
            if (string.IsNullOrWhiteSpace(data.Name))
            {
                throw new ArgumentException("Formula name is missing.");
            }
            // The script object is built from the data before locking; the FormulaData itself is
            // not kept.
            FormulaStudyScript fs = new FormulaStudyScript();
            fs.Name = data.Name;
            fs.Code = data.Code;
            fs.Overlay = data.Overlay;

            lock (lockObj)
            {
                if (!CheckFormulaName(data.Name))
                {
                    throw new ArgumentException("Formula name already exists.");
                }
                formulaStudies.Add(fs.Name, fs);
            }

        }

        public FormulaStudy CreateFormulaStudy(string name)
        {
            FormulaStudyScript formula = null;
            bool found;
            lock (lockObj)
            {
                found = formulaStudies.TryGetValue(name, out formula);
            }
            if (found)
            {
                // Each call wraps the same FormulaStudyScript in a new FormulaStudy, so later
                // edits to that script reach every study made from it; an unknown name gives null.
                return new FormulaStudy(this, formula);
            }
            return null;
        }

        public Formulas.Models.FormulaData GetFormulaStudy(string id)
        {
            // An unknown id gives a FormulaData with null Name and Code and Overlay false.
            Models.FormulaData fd = new Models.FormulaData();
            FormulaStudyScript fs = null;
            lock (lockObj)
            {
                if (formulaStudies.TryGetValue(id, out fs))
                {
                    fd.Name = fs.Name;
                    fd.Code = fs.Code;
                    fd.Overlay = fs.Overlay;
                }
            }
            return fd;
        }

        public void RemoveFormulaStudy(string name)
        {
            lock (lockObj)
            {
                if (formulaStudies.ContainsKey(name))
                {
                    formulaStudies.Remove(name);
                }
            }
            formulaIO.RemoveStudy(name);
        }

        public void SaveFormulaStudy(string name, Boolean overlay, string code)
        {
            Formulas.Models.FormulaData fo = new FormulaData();
            fo.Name = name;
            fo.Code = code;
            fo.Overlay = overlay;

            // Only saves; the in-memory study is left as it is.
            formulaIO.SaveStudy(fo);
        }

        public void UpdateFormulaStudy(string name, Boolean overlay, string code)
        {
            FormulaStudyScript formula = null;
            bool found;
            lock (lockObj)
            {
                found = formulaStudies.TryGetValue(name, out formula);
            }
            if (found)
            {
                formula.Code = code;
                formula.Overlay = overlay;
                // Memory is changed before saving, and engines are reset last.
                SaveFormulaStudy(name, overlay, code);
                ResetEngines();
            }
        }

        /*
         * Load the stored formulas into memory
         */
        public void LoadStoredFormulas()
        {
            // Each call appends two more samples, since storedFormulas is a list with no name
            // check; the first plots each bar's midpoint, so High 10 and Low 8 give 9.
            FormulaScript formula = new FormulaScript();
            formula.Name = "sample";
            formula.Code = @"function sample($1) {
                var i, output = [], count = $1.High.Count;
                for (i=0; i < count; i++) {
                    output.push(($1.High[i] + $1.Low[i]) / 2);
                }
                fn.plot(output);
            }";

            storedFormulas.Add(formula);

            formula = new FormulaScript();
            formula.Name = "sample2";
            // The second sample copies Close bar by bar, bounded by a BarCount global rather than
            // by the argument's own count.
            formula.Code = @"function sample2($1) {
                var i, output = [];
                for (i=0; i < BarCount; i++) {
                    output.push($1.Close[i]);
                }
                fn.plot(output);
            }";

            storedFormulas.Add(formula);
        }

        public static bool IsFormula(string text)
        {
            // True if the text holds any of + - * / ( ), so "ABC" gives false while "ABC/XYZ" or
            // "ABC-1" gives true; a null text throws.
            return text.Contains('+') || text.Contains('-') || text.Contains('*') || text.Contains('/') || text.Contains('(') || text.Contains(')');
        }

        public static List<double> ConvertArray(Object obj)
        {
            // A List<double> is returned as it is, not copied.
            if (obj is List<double>)
            {
                return (List<double>)obj;
            }
            try
            {
                // Any other object is read through dynamic binding: its length member sets the
                // count and items 0 to length-1 are read by index, so length 3 gives a three-item
                // list.
                dynamic dobj = obj;
                int length = dobj.length;
                List<double> list = new List<double>(length);
                for (int i = 0; i < length; i++)
                {
                    list.Add(dobj[i]);
                }
                return list;
            }
            catch (Exception e)
            {
                // A binding or conversion failure is written to the console and ends in null, so
                // callers get null rather than an exception.
                Console.WriteLine(e);
            }
            return null;
        }
    }
}
