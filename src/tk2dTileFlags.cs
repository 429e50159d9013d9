/// <summary>
/// Tile flip and rotate flags that combine as bits 24 to 26 of an int, leaving bits 0 to 23 unused
/// by these flags.
/// </summary>
[System.Flags]
public enum tk2dTileFlags: int
{
    None   = 0,
    FlipX  = 1 << 24,
    FlipY  = 1 << 25,
    Rot90  = 1 << 26
}
