/*
 * Turns caller requests into server messages: creating a contract, rewriting an existing
 * contract's data, posting a single tick price and asking for a historical refresh of a symbol.
 * Most methods check their input first. Each then builds one request object and hands it to
 * CoreMain.CMSendMsgToServer. A true result means only that a request was handed over, not that
 * the server applied it. The instance methods share only the CoreMain given to the constructor,
 * while SendHistoricalRefresh is static and takes its CoreMain as an argument.
 */
using System;
using System.Reflection;

using SelreVel.Logging;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.API.Main;
using SelreVel.Core.BaseCache.Instruments;

namespace SelreVel.Core.API.Instruments
{
    public class InstrumentCreator : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Carried unchanged into HistoricalRefreshRqst by SendHistoricalRefresh.
        /// </summary>
        public enum HistoricalRefreshType { Mtab, Tick, IDay, Daily };

        private SelreVel.Core.API.Main.CoreMain coreMain;

        /// <summary>
        /// Only Dispose reads or writes this flag.
        /// </summary>
        private bool isDisposed;

        public InstrumentCreator(SelreVel.Core.API.Main.CoreMain coreMain)
        {
            this.coreMain   = coreMain;
        }

        public void CreateInstrument(UpdateFieldHolder fieldHolder, IInstrument inst)
        {
            if (log.IsDebugEnabled)
                log.Debug("Creating inst:" + fieldHolder.Symbol);

            // No field of fieldHolder is checked, and Scale is narrowed to int for the request. A
            // null Scale or InstrumentType throws here.
            CreateContractRqst createContractRqst = new CreateContractRqst(fieldHolder.InstrumentType.Type, fieldHolder.ExchangeNumber, (int)fieldHolder.Scale.Scale,
                                                                           fieldHolder.Symbol, fieldHolder.Description, inst);

            coreMain.CMSendMsgToServer(createContractRqst);
        }

        public bool UpdateInstrument(UpdateFieldHolder fieldHolder, IInstrument instInterface)
        {
            try
            {
                if(log.IsDebugEnabled)
                    log.Debug("Updating inst:" + instInterface.Symbol);

                // Other IInstrument implementations are refused with false, because the update
                // needs this object's InstData and sends it in PutContractRqst.
                Instrument instrument = instInterface as Instrument;
                if(instrument == null)
                {
                    log.Warn("Can't cast Instrument interface to instrument in UpdateInstrument");
                    return false;
                }

                InstrumentData instData = instrument.InstData;
                if (instData is NoDataInstrument)
                {
                    log.Warn("Can't update NoDataInstrument");
                    return false;
                }

                // The edits below go to the object the factory builds from the stored legacy
                // bytes, not to instData itself. Values not set below stay as decoded from those
                // bytes.
                byte[]         legacyContractRawBytes = instData.LegacyContractRawBytes;
                InstrumentData newInstData            = SelreVel.Core.BaseCache.Instruments.Legacy.LegacyInstrument.LegacyInstrumentFactory(legacyContractRawBytes, 0, legacyContractRawBytes.Length);

                newInstData.Description = fieldHolder.Description;
                newInstData.SetScale(fieldHolder.Scale.Scale);
                newInstData.SetExchNum(fieldHolder.ExchangeNumber);
                newInstData.SetBase100(fieldHolder.Base100);
                newInstData.SetCurrencyType(fieldHolder.Currency.IntVal);
                newInstData.SetDollars((float)fieldHolder.AmountPerPoint);
                // Volatility is always reset to zero on update, whatever the stored value was.
                newInstData.SetVolatility(0);
                newInstData.SetMinTick(fieldHolder.MinimumTick);

                // When the holder carries the NotSetExpDate marker, the expiration decoded from
                // the legacy bytes is kept.
                if(fieldHolder.ExpirationDate != UpdateFieldHolder.NotSetExpDate)
                {
                    newInstData.SetExpire(fieldHolder.ExpirationDate);
                }

                // index counts every entry, null ones included, so each time keeps its list
                // position. For [a, null, c], slots 0 and 2 are set and slot 1 keeps its decoded
                // value.
                int index      = 0;
                foreach(OpenCloseTime openCloseTime in fieldHolder.OpenCloseTimes)
                {
                    if(openCloseTime != null)
                    {
                        newInstData.setOpenCloseTime(index, openCloseTime.OpenTimeMSM, openCloseTime.CloseTimeMSM, openCloseTime.TZ);
                    }

                    index++;
                }

                // Strike, strike scale, underlying symbol and the European flag are written only
                // for option types; for other types those values stay as decoded.
                if(fieldHolder.InstrumentType.IsOpt)
                {
                    newInstData.SetStrike(fieldHolder.StrikePrice);
                    newInstData.SetStrikeScale(fieldHolder.StrikeScale.Scale);
                    newInstData.SetUSymb(fieldHolder.UnderlyingSymbol);
                    newInstData.SetEuropean(fieldHolder.IsEuropean);
                }

                PutContractRqst putContractRqst = new PutContractRqst(instrument, newInstData);
                coreMain.CMSendMsgToServer(putContractRqst);

                return true;
            }
            catch(Exception ex)
            {
                // Any exception in the steps above is logged by message only and reported as
                // false, so no request is sent.
                log.Warn("Error in UpdateInstrument:" + ex.Message);
            }

            return false;
        }

        public bool PutTick(double price, IInstrument inst, SelreVel.Core.API.Util.AspenBate bate)
        {
            // Ticks are refused, with a debug log only, for instruments whose state is NOT_FOUND
            // or NOT_SET.
            if(inst.State == InstState.NOT_FOUND || inst.State == InstState.NOT_SET)
            {
                if(log.IsDebugEnabled)
                    log.Debug("Can't PutTick for instrument:" + inst.Symbol + " state is:" + inst.State.ToString());

                return false;
            }

            // The double price becomes the integer feed price through a scale object built from
            // the instrument's own InstData.Scale.
            int feedPrice = AspenPrice.ComputeFeedPrice(AspenScale.scaleFactory(inst.InstData.Scale), price);

            if(log.IsDebugEnabled)
                log.Debug("PutTick price:"+ feedPrice + ", " + price + " for:" + inst.Symbol + ", bate:" + bate.ToString()); 

            PutTickRqst putTickRqst = new PutTickRqst(inst, feedPrice, bate);
            coreMain.CMSendMsgToServer(putTickRqst);

            return true;
        }

        public static bool SendHistoricalRefresh(SelreVel.Core.API.Main.CoreMain coreMain, string symbol, HistoricalRefreshType refreshType, DateTime startTime, DateTime endTime)
        {
            // Symbols of 1 to 20 characters are accepted. Null or empty is refused quietly, with a
            // debug log only, and 21 or more characters is refused with a warning. Whitespace is
            // not trimmed, so a single space passes.
            if(symbol == null || symbol.Length < 1)
            {
                if(log.IsDebugEnabled)
                    log.Debug("Can't send historical refresh with empty symbol");

                return false;                
            }

            if (symbol.Length > 20)
            {
                log.Warn("Can't send historical refresh, symbol length too long");
                return false;
            }

            HistoricalRefreshRqst historicalRefreshRqst = new HistoricalRefreshRqst(symbol, refreshType, startTime, endTime);

            if(log.IsDebugEnabled)
                log.Debug("SendHistoricalRefresh:" + historicalRefreshRqst.ToString());

            coreMain.CMSendMsgToServer(historicalRefreshRqst);

            return true;
        }

        /// <summary>
        /// Only sets the flag; the CoreMain reference is kept.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            isDisposed = true;
        }
    }
}
