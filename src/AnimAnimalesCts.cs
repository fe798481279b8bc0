/*
 * Maps the three animal-state enums to fixed text labels, one switch per enum, for showing or
 * logging an animal's idle, advance and turn modes.
 */
using UnityEngine;

public static class AnimAnimalesCts
{
    public static string GetStrModoQuietoAnimal(TModoQuietoAnimal Modo)
    {
        switch (Modo)
        {
            case TModoQuietoAnimal.MQA_EN_AGUA:
                return "EN_AGUA";
            case TModoQuietoAnimal.MQA_DE_PIE:
                return "DE_PIE";
            case TModoQuietoAnimal.MQA_NINGUNO:
                return "NINGUNO";
            // Any value without its own case, such as an integer cast to the enum that matches no
            // listed member, falls through to DESCONOCIDO instead of throwing; all three methods
            // share this fallback.
            default:
                return "DESCONOCIDO";
        }
    }
    public static string GetStrModoAvanceAnimal(TModoAvanceAnimal Modo)
    {
        switch (Modo)
        {
            case TModoAvanceAnimal.MAA_RETROCEDIENDO:
                return "RETROCEDIENDO";
            case TModoAvanceAnimal.MAA_AVANZANDO_DER:
                return "AVANZANDO_DER";
            case TModoAvanceAnimal.MAA_AVANZANDO_IZQ:
                return "AVANZANDO_IZQ";
            case TModoAvanceAnimal.MAA_AVANZANDO:
                return "AVANZANDO";
            case TModoAvanceAnimal.MAA_NINGUNO:
                return "NINGUNO";
            default:
                return "DESCONOCIDO";
        }
    }
    public static string GetStrModoGiroAnimal(TModoGiroAnimal Modo)
    {
        switch (Modo)
        {
            // The turn labels keep the member names minus the MGA_ prefix, so the left turn reads
            // IZ, not IZQ as in the advance labels.
            case TModoGiroAnimal.MGA_PARADO_22_DER:
                return "PARADO_22_DER";
            case TModoGiroAnimal.MGA_PARADO_22_IZ:
                return "PARADO_22_IZ";
            case TModoGiroAnimal.MGA_NINGUNO:
                return "NINGUNO";
            default:
                return "DESCONOCIDO";
        }
    }
}
