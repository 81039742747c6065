/*
 * Time reference: Exchange, Local or Utc; the default is Exchange.
 */
namespace ATAS_Indikator.UI
{
    public enum TimeReferenceZone { Exchange, Local, Utc }
}
