// Stands in for NSpeex (BandMode): the Speex band modes, in libspeex's mode order.
namespace NSpeex
{
    public enum BandMode
    {
        Narrow,
        Wide,
        UltraWide
    }
}
