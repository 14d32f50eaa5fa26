/*
 * Resolves a symbol's text through an InstrumentHandler into either a QMacro or an instrument,
 * then reports lookup state from whichever one was found. Evaluate must run before the state
 * properties mean anything: until then IsPending is true and IsFound false. SymbolCollection keys
 * symbols by their text, evaluates them all in one pass, and reports whether any of them is
 * pending or not found. Dispose stops watching the QMacro through the handler and drops its
 * references.
 */
using System;
using System.Collections.Generic;

using System.Collections;

using SelreVel.Core.API.Instruments;

namespace SelreVel.Charts.Models
{
  public class Symbol : IDisposable
  {
    string text;
    IInstrument instrument;
    InstrumentHandler instrumentHandler;
    IList<IInstrument> instrumentList;
    QMacro qmacro;

    /// <summary>
    /// Nothing is resolved yet; Evaluate does the lookup.
    /// </summary>
    public Symbol(string text, InstrumentHandler instHandler)
    {
      this.text = text;
      this.instrumentHandler = instHandler;
      this.instrument = null;
      this.qmacro = null;
    }

    /// <summary>
    /// Work happens only while the handler is set, so a second call does nothing.
    /// </summary>
    public void Dispose()
    {
      if (instrumentHandler != null)
      {
        if (qmacro != null)
        {
          instrumentHandler.EndWatchingQMacro(qmacro);
          qmacro = null;
        }

        if (instrument != null)
        {
          instrument = null;
        }

        instrumentHandler = null;
      }
    }

    /// <summary>
    /// Text recognised as a QMacro symbol goes to the QMacro lookup, and any other text goes to the
    /// instrument lookup.
    /// </summary>
    public void Evaluate()
    {
      if (InstrumentHandler.IsQMacroSymbol(text))
      {
        qmacro = this.instrumentHandler.FindQMacro(text);
      }
      else
      {
        instrument = this.instrumentHandler.FindInstrument(text);
      }
    }

    public IInstrument Instrument
    {
      get { return instrument; }
    }

    
    public IList<IInstrument> InstrumentList {
      get { return instrumentList; }
      internal set { instrumentList = value; }
    }
    
  
    public bool IsQMacro
    {
      get { return qmacro != null; }
    }

    /// <summary>
    /// A QMacro takes precedence; an instrument counts as found when its state is Ready, Closed or
    /// None.
    /// </summary>
    public bool IsFound
    {
      get
      {
        if (qmacro != null)
          return qmacro.State == QMacro.QMacroState.Ready;

        if (instrument != null)
          return (instrument.State == InstState.Ready ||
            instrument.State == InstState.Closed ||
            instrument.State == InstState.None);
        return false;
      }
    }

    /// <summary>
    /// True when neither lookup has produced anything, either before Evaluate or when the lookup
    /// returned null.
    /// </summary>
    public bool IsPending
    {
      get
      {
        if (qmacro == null && instrument == null)
          return true;

        if (qmacro != null)
          return qmacro.State == QMacro.QMacroState.Pending;

        return instrument.State == InstState.Pending;
      }
    }

    /// <summary>
    /// False when nothing is resolved, so an unresolved symbol counts as pending rather than not
    /// found.
    /// </summary>
    public bool IsNotFound
    {
      get
      {
        if (qmacro != null)
          return qmacro.State == QMacro.QMacroState.NotFound;

        return instrument != null && instrument.State == InstState.NotFound;
      }
    }

    public QMacro QMacro
    {
      get { return qmacro; }
    }

    public string Text
    {
      get { return text; }
    }
  }

  public class SymbolCollection : SelreVel.Core.API.Util.AGKeyedCollection<string, Symbol>
  {
    public SymbolCollection()
    { }

    protected override string GetKeyForItem(Symbol item)
    {
      return item.Text;
    }

    /// <summary>
    /// Stops at the first symbol that is not found; an empty collection gives false.
    /// </summary>
    public bool HasNotFound
    {
      get
      {
        foreach (Symbol symbol in this.Values)
        {
          if (symbol.IsNotFound)
            return true;
        }
        return false;
      }
    }

    public bool IsPending
    {
      get
      {
        foreach (Symbol symbol in this.Values)
        {
          if (symbol.IsPending)
            return true;
        }
        return false;
      }
    }

    bool isAdditive;
    public bool IsAdditive
    {
      get { return isAdditive; }
      set { isAdditive = value; }
    }

    bool isFlexRealTime;
    public bool IsFlexRealTime
    {
      get { return isFlexRealTime; }
      set { isFlexRealTime = value; }
    }

    public void Evaluate()
   {
     foreach (Symbol symbol in this.Values)
     {
         symbol.Evaluate();
     }
   }
  }
}
