/*
 * Three options, VonOben, VonUnten and Beide; the default is VonOben (0).
 */
using System.ComponentModel.DataAnnotations;
using System.Windows;
using ATAS.Indicators;
using ATAS_Indikator.Core;
using ATAS_Indikator.Core.Models;

namespace ATAS_Indikator.UI
{
    public enum HighlightYDirection { VonOben, VonUnten, Beide }
}
