/// <summary>
/// Member kinds on uint: 0, 1, and MGS_NOSESABE, which is 0xffffffff.
/// </summary>
public enum TTipoMiembroGS : uint
{
    MGS_BICHO = 0,
    MGS_ENTEPATRULLA = 1,
    MGS_NOSESABE = 0xffffffff
}
