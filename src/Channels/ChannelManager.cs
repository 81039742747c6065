using System.Collections.Generic;
using ATAS_Indikator.UI;

namespace ATAS_Indikator.Channels
{
    /// <summary>
    /// Holds the three trading channels of Kanal1..Kanal3 over the closes. Index 0 is always
    /// present; 1 and 2 stay empty while their channel is not active. Rebuild re-reads the
    /// settings, so renderers holding this manager see the new channels.
    /// </summary>
    public class ChannelManager
    {
        private readonly ParameterDefinitions _p;
        private readonly IReadOnlyList<decimal> _closes;
        private readonly TradingChannel[] _channels = new TradingChannel[3];

        public ChannelManager(ParameterDefinitions p, IReadOnlyList<decimal> closes, decimal tickSize)
        {
            _p = p;
            _closes = closes;
            Rebuild(tickSize);
        }

        public void Rebuild(decimal tickSize)
        {
            // Channels 2 and 3 always use a deviation multiplier of 2.
            _channels[0] = Create(_p.Kanal1.Period, _p.Kanal1.StandardDeviationMultiplier, _p.Kanal1.InnerZone, _p.Kanal1.OuterZone, tickSize);
            _channels[1] = _p.Kanal2.Aktivieren ? Create(_p.Kanal2.Period, 2m, _p.Kanal2.InnerZone, _p.Kanal2.OuterZone, tickSize) : null;
            _channels[2] = _p.Kanal3.Aktivieren ? Create(_p.Kanal3.Period, 2m, _p.Kanal3.InnerZone, _p.Kanal3.OuterZone, tickSize) : null;
        }

        private TradingChannel Create(int period, decimal multiplier, int inner, int outer, decimal tickSize)
            => new TradingChannel(_closes, period, tickSize, multiplier) { InnerOffsetTicks = inner, OuterOffsetTicks = outer };

        public TradingChannel Get(int index) => index >= 0 && index < _channels.Length ? _channels[index] : null;

        public bool TryGetTradingChannel(int index, out TradingChannel channel)
        {
            channel = Get(index);
            return channel != null;
        }
    }
}
