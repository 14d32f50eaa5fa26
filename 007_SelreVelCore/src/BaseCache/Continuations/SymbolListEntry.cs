/*
 * Holds one symbol's entry in a symbol list: its symbol text, expiration date, resolved
 * instrument, state and adjusted end time. All of these can be set after construction. ToString
 * packs every field into one line, and a missing instrument prints as empty brackets.
 */
using System;
using System.Reflection;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Logging;

#nullable disable
namespace SelreVel.Core.BaseCache.Continuations
{
  internal class SymbolListEntry
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private DateTime expDate;
    private string symbol;
    private BaseInst inst;
    private InstState state;
    private DateTime adjustedEndTime;

    internal SymbolListEntry(string symbol, DateTime expDate)
    {
      this.symbol = symbol;
      this.expDate = expDate;
      // Every new entry starts as PENDING. The instrument and adjusted end time stay unset until a
      // caller assigns them through the properties.
      this.state = InstState.PENDING;
    }

    internal DateTime ExpDate
    {
      get => this.expDate;
      set => this.expDate = value;
    }

    internal string Symbol
    {
      get => this.symbol;
      set => this.symbol = value;
    }

    internal BaseInst Inst
    {
      get => this.inst;
      set => this.inst = value;
    }

    internal InstState State
    {
      get => this.state;
      set => this.state = value;
    }

    internal DateTime AdjustedEndTime
    {
      get => this.adjustedEndTime;
      set => this.adjustedEndTime = value;
    }

    public override string ToString()
    {
      string str = "Sym:" + this.symbol + ", ExpDate:" + this.expDate.ToString() + ", State:" + this.state.ToString() + ", EndTm:" + this.adjustedEndTime.ToString() + ", Inst:[" + this.inst?.ToString() + "]";
      return str;
    }
  }
}
