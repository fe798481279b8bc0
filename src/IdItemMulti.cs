/// <summary>
/// Numbers the items of the multi mode from 0 to 14. NUM_ITEMS_M follows the last item, so it gives
/// the count, 15, and can size arrays indexed by these values.
/// </summary>
public class IdItemMulti
{
    public enum Val
    {
        IT_NULO_M = 0,
        IT_PISTOLA_M = 1,
        IT_AGACHARSE_M = 2,
        IT_LEVANTARSE_M = 3,
        IT_AGACHARSE_LEVANTARSE_M = 4,
        IT_SALIR_M = 5,
        IT_TECLADOON_M = 6,
        IT_TECLADOOFF_M = 7,
        IT_ATACAR_M = 8,
        IT_NO_ATACAR_M = 9,
        IT_AP_DEPIE_M = 10,
        IT_AP_TUMBADO_M = 11,
        IT_AP_ARRODILLADO_M = 12,
        IT_SUMERGIR_M = 13,
        IT_EMERGER_M = 14,
        NUM_ITEMS_M,
    };
}
