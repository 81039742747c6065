/*
 * Exposes four session-guard settings as annotated properties. Each property reads and writes
 * straight through to a shared ParameterDefinitions instance, so the group keeps no values of its
 * own and every change lands in that object. The Display attributes supply the name, the order (10
 * to 40) and a description ending in its Web-Code.
 */
using System;
using System.ComponentModel.DataAnnotations;

#pragma warning disable CS1591

namespace ATAS_Indikator.UI
{
    /// <summary>
    /// Session-basierte Trading-Sperren für US- und Euro-Börsenzeiten.
    /// Sperrt Handel ±Offset um die jeweiligen Session-Events (09:30 US, 08:00 EUR).
    /// </summary>
    public class SessionGuardGroup
    {
        private readonly ParameterDefinitions _p;
        private readonly Action _onChange;

        public SessionGuardGroup(ParameterDefinitions p, Action onChange)
        {
            _p = p;
            _onChange = onChange;
        }

        [Display(Name = "US-Session aktivieren", Order = 10,
            Description = "Blockiert Handel ±5min um US-Session Start (09:30) und Ende (16:00) Web-Code: 731")]
        public bool UsSessionAktivieren { get => _p.GuardSessionUs; set { _p.GuardSessionUs = value;  } }

        [Display(Name = "US Offset ± Min.", Order = 20,
            Description = "Sperrfenster um US Start/Ende in Minuten. Standard: 5 = 5min vor und nach 09:30/16:00 Web-Code: 732")]
        public int UsOffset { get => _p.GuardSessionUsOffset; set { _p.GuardSessionUsOffset = value;  } }

        [Display(Name = "Euro-Session aktivieren", Order = 30,
            Description = "Blockiert Handel ±5min um Euro-Session Start (08:00) und Ende (17:00) Web-Code: 733")]
        public bool EuroSessionAktivieren { get => _p.GuardSessionEuro; set { _p.GuardSessionEuro = value;  } }

        [Display(Name = "Euro Offset ± Min.", Order = 40,
            Description = "Sperrfenster um Euro Start/Ende in Minuten. Standard: 5 = 5min vor und nach 08:00/17:00 Web-Code: 734")]
        public int EuroOffset { get => _p.GuardSessionEuroOffset; set { _p.GuardSessionEuroOffset = value;  } }
    }
}
