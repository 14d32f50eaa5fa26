/*
 * Routes global notifications from the core to registered listeners. Register, Deregister and
 * DeregisterAll package their arguments and either run the matching Do* method at once when
 * already on the core thread or queue it on CoreDQ. RaiseEvent always queues DoRaiseEvent, which
 * looks up the listeners for one EventVals key and forwards the parameter object. WPF listeners
 * get the call through their Dispatcher's BeginInvoke, and all other listeners get it through
 * another CoreDQ entry. Listeners whose hand-off throws are removed and disposed afterwards.
 */
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;
using SelreVel.Logging;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace SelreVel.Core.API.GlobalEvent
{
    public sealed class GlobalEvents : IAspenDisposable, IDisposable
    {
        public const Boolean CONNECTION_ESTABLISHED = true;
        public const Boolean NO_CONNECTION = false;

        private ILog log;
        private readonly CoreMain coreMain;

        /// <summary>
        /// Each value is a separate key in eventTable, so a listener registered for HOLIDAYS gets
        /// nothing raised under TIMEZONE.
        /// </summary>
        public enum EventVals
        {
            GLOBAL_VARIABLES,
            HOLIDAYS,
            TIMEZONE,
            CONNECTION,
            CONTINUATION_RULES,
            FEATURE_ENTITLEMENTS,
            CONNECTION_INFO,
            SERVER_TIME,
            LOGIN,
            ALERT_MSG,
            CONSOLE_MSG,
            ALARM_EVENT,
            COMMAND,
            CONNECTION_STATUS_WINDOW,
            READ_FILE_STATUS_CHANGED,
            HOTKEYS_CHANGED
        }

        /// <summary>
        /// Each event's list is created on its first registration and stays in the table even after
        /// it empties. It is read and changed only by the Do* methods, which run either directly
        /// when OnCoreThread() is true or from CoreDQ.
        /// </summary>
        private IDictionary<EventVals, List<EventObject>> eventTable;

        #region Registration/Deregistration Delegates


        /// <summary>
        /// These are bound once in the constructor, so every Enqueue call passes the same fixed
        /// delegate instance for each Do* method.
        /// </summary>
        private DQDelegate RegisterDelegate;
        private DQDelegate DeRegisterDelegate;
        private DQDelegate DeRegisterAllDelegate;



        #endregion

        internal GlobalEvents(CoreMain coreMain)
        {
            this.coreMain = coreMain;

            this.log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            this.eventTable = new Dictionary<EventVals, List<EventObject>>();
           
            this.RegisterDelegate = DoRegister;
            this.DeRegisterDelegate = DoDeregister;
            this.DeRegisterAllDelegate = DoDeregisterAll;
            this.RaiseEventDelegate = DoRaiseEvent;
        }

        public delegate void GEDelegate(object sender, object parameters);

        #region register
        /// <summary>
        /// Register an object for a global event type
        /// </summary>
        /// <param name="objectToCall">GTW object (ie, GridWindow, FFPage, etc)</param>
        /// <param name="whichEvent">Event (ie, EventVals.HOLIDAYS, EventVals.TIMEZONE, etc)</param>
        /// <param name="eventDelegate">DQDelegate that will be called</param>
        public void Register(Object objectToCall, EventVals whichEvent, Delegate eventDelegate)
        {
            if (this.log.IsDebugEnabled)
            {
                this.log.Debug("Register[" + whichEvent.ToString() + "]: " + (objectToCall != null ? objectToCall.ToString() : null) + "/" + (eventDelegate != null ? eventDelegate.ToString() : null));
            }

            // This EventObject is built only to classify the caller, and DoRegister builds its
            // own. Dispatcher callers may pass any delegate because it is invoked through
            // BeginInvoke. Other callers must pass one of the two queue delegate types, because
            // those are the only kinds DoRaiseEvent can enqueue.
            EventObject myEO = new EventObject(objectToCall, eventDelegate);
            if (!myEO.IsDispatcher && (!(eventDelegate is DQDelegate) && !(eventDelegate is DQDelegateOld)))
            {
                this.log.Error("Non-Dispatcher object must register a DQDelegate or a DQDelegateOld");
                return;
            }

            RegisterParms myParms = new RegisterParms(objectToCall, whichEvent, eventDelegate);

            // The table is changed here only when already on the core thread. From any other
            // thread the change is queued and takes effect when CoreDQ runs it.
            if (this.coreMain.OnCoreThread())
            {
                this.DoRegister(this, myParms);
            }
            else
            {
                this.coreMain.CoreDQ.Enqueue(RegisterDelegate, this, myParms);
            }

        }

        /// <summary>
        /// Carries the three arguments through the queue's single object parameter. Deregister
        /// reuses it with the same fields.
        /// </summary>
        private class RegisterParms
        {
            public RegisterParms(Object objectToCall, EventVals whichEvent, Delegate eventDelegate)
            {
                this.objectToCall = objectToCall;
                this.whichEvent = whichEvent;
                this.eventDelegate = eventDelegate;
            }

            public object ObjectToCall { get { return this.objectToCall; } }
            public EventVals WhichEvent { get { return this.whichEvent; } }
            public Delegate EventDelegate { get { return this.eventDelegate; } }

            private object objectToCall;
            private EventVals whichEvent;
            private Delegate eventDelegate;

            public override string ToString()
            {
                return "ObjectToCall:" + (this.objectToCall != null ? this.objectToCall.ToString() : null) + ", WhichEvent:" + this.whichEvent.ToString() + ", EventDelegate:" + (this.eventDelegate != null ? this.eventDelegate.ToString() : null);
            }
        }

        private void DoRegister(IAspenDisposable sender, object parms)
        {
            try
            {
                // If parms is not a RegisterParms, myParms is null and the next access throws. The
                // catch below logs that.
                RegisterParms myParms = parms as RegisterParms;
                EventObject myEO = new EventObject(myParms.ObjectToCall, myParms.EventDelegate);

                List<EventObject> eoList;
                if (!this.eventTable.TryGetValue(myParms.WhichEvent, out eoList))
                {
                    eoList = new List<EventObject>();
                    this.eventTable.Add(myParms.WhichEvent, eoList);
                }

                // An entry counts as already present when both its caller and its delegate match,
                // so the same caller registering the same delegate again adds nothing.
                if (!eoList.Exists(e => Object.Equals(e.Caller, myParms.ObjectToCall) && Object.Equals(e.CallerDelegate, myParms.EventDelegate)))
                {
                    eoList.Add(myEO);
                }

            }
            catch (Exception ex)
            {
                this.log.Error("Error registering: " + parms.ToString(), ex);
            }
        }
        #endregion

        #region deregister
        /// <summary>
        /// Deregister an object from a global event
        /// </summary>
        /// <param name="objectToCall">Object to deregister (GridWindow, FFPage)</param>
        /// <param name="whichEvent">Event that this object should be deregistered from)</param>
        public void Deregister(Object objectToCall, EventVals whichEvent, Delegate eventDelegate)
        {
            if (this.log.IsDebugEnabled)
            {
                this.log.Debug("Deregister[" + whichEvent.ToString() + "]: " + (objectToCall != null ? objectToCall.ToString() : null) + "/" + (eventDelegate != null ? eventDelegate.ToString() : null));
            }

            RegisterParms myParms = new RegisterParms(objectToCall, whichEvent, eventDelegate);

            if (this.coreMain.OnCoreThread())
            {
                this.DoDeregister(this, myParms);
            }
            else
            {
                this.coreMain.CoreDQ.Enqueue(DeRegisterDelegate, this, myParms);
            }
        }

        private void DoDeregister(IAspenDisposable sender, object parms)
        {
            try
            {
                RegisterParms myParms = parms as RegisterParms;

                // An event that nobody ever registered for has nothing to remove.
                if (!this.eventTable.ContainsKey(myParms.WhichEvent))
                {
                    return;
                }

                List<EventObject> eoList = this.eventTable[myParms.WhichEvent];

                // Removing from a List while a foreach walks it invalidates the enumerator, so the
                // loop breaks right after the removal. Only the first entry whose caller and
                // delegate both match is removed. It is then disposed, which clears its
                // references.
                foreach (EventObject myEO in eoList)
                {
                    if (myEO.Caller.Equals(myParms.ObjectToCall) && myEO.CallerDelegate.Equals(myParms.EventDelegate))
                    {
                        eoList.Remove(myEO);
                        myEO.Dispose();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Error in Deregister: " + parms.ToString(), ex);
            }

        }


        /// <summary>
        /// Deregister an object for all global events
        /// </summary>
        /// <param name="objectToDeregister">Object to deregister</param>
        public void DeregisterAll(Object objectToDeregister)
        {
            if (this.log.IsDebugEnabled)
            {
                this.log.Debug("DeregisterAll(" + (objectToDeregister != null ? objectToDeregister.ToString() : null) + ")");
            }

            if (this.coreMain.OnCoreThread())
            {
                this.DoDeregisterAll(this, objectToDeregister);
            }
            else
            {
                this.coreMain.CoreDQ.Enqueue(DeRegisterAllDelegate, this, objectToDeregister);
            }
        }

        private void DoDeregisterAll(IAspenDisposable sender, object objectToDeregister)
        {
            try
            {
                // Walks every event's list, including empty ones left over from earlier removals.
                IEnumerator<List<EventObject>> lists = this.eventTable.Values.GetEnumerator();
                while (lists.MoveNext())
                {
                    List<EventObject> eoList = lists.Current;
                    // Matching here uses the caller alone, whatever delegate it registered. At
                    // most one entry per event list is removed, and the break after Remove keeps
                    // the enumerator valid as in DoDeregister.
                    foreach (EventObject myEO in eoList)
                    {
                        if (myEO.Caller != null && myEO.Caller.Equals(objectToDeregister))
                        {
                            eoList.Remove(myEO);
                            myEO.Dispose();
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Can't DeregisterAll:" + (objectToDeregister != null ? objectToDeregister.ToString() : null), ex);
            }
        }
        #endregion

        #region update from Core
        /// <summary>
        /// The event is always queued, even on the core thread, so DoRaiseEvent never runs inside
        /// the caller's own call. For example, RaiseEvent(HOLIDAYS, p) enqueues an EventParms
        /// holding p and HOLIDAYS.
        /// </summary>
        public void RaiseEvent(EventVals whichEvent, Object parms)
        {
            EventParms myEP = new EventParms(parms, whichEvent);

            this.coreMain.CoreDQ.Enqueue(RaiseEventDelegate, this, myEP);
        }

        private DQDelegate RaiseEventDelegate;

        /// <summary>
        /// Bundles the event key and its parameter object for the queue's single object argument.
        /// </summary>
        private class EventParms
        {
            public EventParms(Object parms, EventVals whichEvent)
            {
                this.parms = parms;
                this.whichEvent = whichEvent;
            }

            public Object Parms { get { return this.parms; } }
            public EventVals WhichEvent { get { return this.whichEvent; } }

            Object parms;
            EventVals whichEvent;

            public override string ToString()
            {
                return "Parms:" + (this.parms != null ? this.parms.ToString() : null) + ", WhichEvent:" + this.whichEvent.ToString();
            }

        }

        private void DoRaiseEvent(IAspenDisposable sender, object myParms)
        {
            try
            {
                EventParms myEP = myParms as EventParms;

                EventVals whichEvent = myEP.WhichEvent;
                Object parameters = myEP.Parms;

                List<EventObject> eoList;
                // before we dispatch, see if anyone's listening; if so, get the delegate and object
                if (this.eventTable.TryGetValue(whichEvent, out eoList))
                {
                    // Failed entries are only collected during the loop and are removed after it,
                    // because changing eoList inside the foreach would throw.
                    List<EventObject> toRemove = new List<EventObject>();           // list of objects to remove

                    // raise the event
                    foreach (EventObject eo in eoList)
                    {
                        if (eo.IsDispatcher)
                        {
                            try
                            {
                                // BeginInvoke queues the delegate on that Dispatcher's thread with
                                // the arguments (this, parameters) and returns without waiting.
                                // Exceptions thrown by the handler itself therefore surface on
                                // that thread, and this catch sees only failures to queue.
                                eo.Dispatcher.BeginInvoke(DispatcherPriority.Normal, eo.CallerDelegate, this, parameters);
                            }
                            catch (Exception invokeEx)
                            {
                                this.log.Error("RaiseEvent(), caught exception: " + (invokeEx != null ? invokeEx.ToString() : null));
                                toRemove.Add(eo);
                            }
                        }
                        else
                        {
                            try
                            {
                                // A non-dispatcher handler is not called here. It is queued as its
                                // own CoreDQ entry with this as sender, so it runs after the
                                // current queue item finishes.
                                if (eo.CallerDelegate is DQDelegate)
                                {
                                    this.coreMain.CoreDQ.Enqueue((DQDelegate)eo.CallerDelegate, this, (Object)parameters);
                                }
                                else if (eo.CallerDelegate is DQDelegateOld)
                                {
                                    this.coreMain.CoreDQ.EnqueueOld((DQDelegateOld)eo.CallerDelegate, this, (Object)parameters);
                                }
                                else
                                {
                                    toRemove.Add(eo);       // also remove if this isn't a supportd type; this can be removed if we want to support other types
                                }
                            }
                            catch (Exception invokeEx)
                            {
                                this.log.Error("RaiseEvent(), caught exception: " + (invokeEx != null ? invokeEx.ToString() : null));
                                toRemove.Add(eo);
                            }
                        }
                    }

                    // remove anyone that fails
                    foreach (EventObject eo in toRemove)
                    {
                        eoList.Remove(eo);
                        eo.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Error in RaiseEvent:" + (myParms != null ? myParms.ToString() : null), ex);
            }
        }
        #endregion

        public override string ToString()
        {
            // Always returns an empty string.
            return "";
        }

        /// <summary>
        /// One registration: the caller, its delegate, and, for WPF callers, the Dispatcher that
        /// DoRaiseEvent uses to choose the delivery route.
        /// </summary>
        private class EventObject : IDisposable
        {
            private bool isDispatcher;
            private Object caller;
            private Delegate callerDelegate;
            private Dispatcher dispatcher;
            private bool isDisposed = false;

            public EventObject(Object caller, Delegate callerDelegate)
            {
                this.caller = caller;
                this.callerDelegate = callerDelegate;

                // A Dispatcher is used as given, and a DispatcherObject such as a WPF element
                // supplies the Dispatcher of its owning thread. Any other caller, including null,
                // leaves isDispatcher false and is delivered through CoreDQ.
                if (caller is Dispatcher)
                {
                    this.dispatcher = (Dispatcher)caller;
                    this.isDispatcher = true;
                }
                else if (caller is DispatcherObject)
                {
                    this.dispatcher = ((DispatcherObject)caller).Dispatcher;
                    this.isDispatcher = true;
                }
            }

            public Boolean IsDispatcher { get { return this.isDispatcher; } }
            public Dispatcher Dispatcher { get { return this.dispatcher; } }

            public Object Caller { get { return this.caller; } }
            public Delegate CallerDelegate { get { return this.callerDelegate; } }

            public override string ToString()
            {
                return "EO: Caller: " + this.caller.ToString() + ", CallerDelegate: " + this.callerDelegate.ToString() + ", isDispatcherObject: " + this.isDispatcher.ToString();
            }

            #region IDisposable Members

            /// <summary>
            /// Repeated calls do nothing. Clearing the references means a removed entry no longer
            /// holds its caller or delegate.
            /// </summary>
            public void Dispose()
            {
                if (this.isDisposed)
                {
                    return;
                }

                this.caller = null;
                this.callerDelegate = null;
                this.dispatcher = null;

                this.isDisposed = true;
            }

            #endregion
        }

        public bool IsDisposed { get { return isDisposed; } }
        private bool isDisposed = false;

        #region IDisposable Members

        /// <summary>
        /// Only sets the flag. The event table and its registrations are left as they are.
        /// </summary>
        public void Dispose()
        {

            if (this.isDisposed)
            {
                return;
            }

            this.isDisposed = true;
        }
        #endregion
    }

    /// <summary>
    /// Cracker class for server time event
    /// </summary>
    public class ServerTimeEventArgs
    {
        private DateTime dt;
        /// <summary>
        /// Wraps one DateTime, returned unchanged by ServerTime.
        /// </summary>
        public ServerTimeEventArgs(DateTime time)
        {
            this.dt = time;
        }

        public DateTime ServerTime { get { return this.dt; } }
    }

    /// <summary>
    /// Used for commands to multiple pages.
    /// </summary>
    public class MultiCommandEventArgs
    {
        private String[] commands;

        /// <summary>
        /// Stores the given array reference as Commands.
        /// </summary>
        public MultiCommandEventArgs(String[] commands)
        {
            this.commands = commands;
        }

        /// <summary>
        /// Splits a single text into separate commands using PreprocessSymbol.SplitCommands.
        /// </summary>
        public MultiCommandEventArgs(string text)
        {
            this.commands = PreprocessSymbol.SplitCommands(text);
        }

        public String[] Commands { get { return this.commands; } }
    }
}
