/// <summary>
/// Integer ids of the inventory buttons, reported when one is clicked.
/// </summary>
public class IdBotonInv
{
    public IdBotonInv() { }

    public enum Val : int
    {
        BOTON_SOLTAR = 0,
        BOTON_INTERCAMBIAR = 1,
        BOTON_EXAMINAR = 2,
        BOTON_SALIR = 3,
        BOTON_USAR = 4,
    }
}
