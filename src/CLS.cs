/// <summary>
/// Numbers the CUR_*_S values as consecutive integers from 0, with NUM_CLS last so that its value
/// equals the count of real members. The type holds no logic; its Val members are plain named
/// constants, and NUM_CLS can serve as a size or an upper bound.
/// </summary>
public class CLS
{
    public enum Val
    {
        /// <summary>
        /// Only this member has an explicit value; each later one is one more than the previous, so
        /// CUR_FLECHA_S is 1 and CUR_PISTOLA_S is 6.
        /// </summary>
        CUR_NULO_S = 0,
        CUR_FLECHA_S, //flecha		     
        CUR_FLECHA_WHISKY_S,
        CUR_SENSIBLE_S, //sensible personaje	      
        CUR_SENSIBLE_BUCEANDO_S, //sensible personaje buceando	      
        CUR_SENSIBLE_VENTANA_S,
        CUR_PISTOLA_S, //disparo pistola	      
        CUR_METRALLETA_S, //disparo metralleta	      
        CUR_RIFLECORTO_S, //disparo rifle corto      
        CUR_TIRACHINAS_S, //disparo tirachinas      
        CUR_CUCHILLO_S, //disparo cuchillo	      
        CUR_ESPECIAL_S, //disparo especial	      
        CUR_CONDUCIR_S, //conducir	      
        CUR_ESCALAR_S, //escalar	      
        CUR_VEHICULO_DISPARA_S, //disparando vehiculo	      
        CUR_COGER_S, //coger	      
        CUR_NADAR_S, //nadando	      
        CUR_MIRILLA_S, //mirilla	      
        CUR_GORRA_S, //careta de la gorra	      
        CUR_PINTALABIOS_S, //pintalabios  	      
        CUR_BUCEAR_S,
        CUR_ARMA_ESTATICA_S,
        CUR_EXAMINAR_S,
        CUR_SELECALICHUSMA_S,
        CUR_REPARAR_S,
        CUR_GRANADA_S, //granada
        CUR_DETECTOR_S, //detector  
        CUR_ASOMAR_S,
        CUR_APUNTAR_TRANSFER_S,
        CUR_RIFLE_TRANSFER_S,
        CUR_CABLE_S,
        CUR_SEGUIRA_S,
        CUR_IRA_S,
        CUR_GIRAR_S,
        CUR_CHUSMA_FLECHA_S,
        CUR_CHUSMA_SENSIBLE_S,
        CUR_CHUSMA_ARMA_S,//Chusma apuntando con el arma
        CUR_MARCAR_TARGET_S, // Francotirador marcando target
        CUR_APOSTARSE_S, //Apuesta en Port Lligat
        CUR_VIGILAR_VENTANA_S, //Ideat vigila la ventana mientras se está disparando
        CUR_BOTIQUIN_S,
        CUR_TENAZAS_S,
        CUR_SOPLETE_S,
        CUR_SIGUEME_S,
        CUR_QUEDATE_S,
        CUR_LANZALLAMAS_S,  //Spray
        CUR_BAZOOKA_S,
        CUR_PRISMATICOS_S,
        CUR_BOMBA_ACT_S,
        CUR_BOMBA_TIEMPO_S,
        CUR_MINA_S,
        CUR_MINACONTRACARRO_S,
        CUR_GANZUA_S,
        CUR_LLAVE_S,
        CUR_ROMPER_CUELLO_S,
        CUR_JERINGUILLA_S,
        CUR_ENTERRARSE_S,
        CUR_GOLPEAR_S,
        CUR_MOLOTOV_S,
        CUR_ASOMADO_S,
        CUR_TREPAR_FACHADA_S,
        CUR_CRAMPEAR_FACHADA_S,
        CUR_PEGARSE_A_BICHO_S,
        CUR_COMIDAPERRO_S,
        CUR_USARCOMIDAPECES_S,
        CUR_DISPARAR_ARPON_S,
        CUR_LANZARTABACO_S,
        CUR_PEGADOPARED_S,
        CUR_ESCALA_ENROLLABLE_S,
        CUR_AMORDAZAR_S,
        CUR_CEPO_S,
        CUR_TRAMPAFOSO_S,
        CUR_TRAMPACABLE_S,
        CUR_ESPIAMIRAR_S,
        CUR_ESPIAIRA_S,
        CUR_INTERROGAR_S,
        CUR_MUNECO_S,
        CUR_SENUELO_S,
        CUR_NARCOTIZAR_S,
        CUR_USAR_BOTELLA_S,
        CUR_COGER_ZODIAK_S,
        CUR_SENSIBLE_NADANDO_S,
        CUR_GOLPEAR_CON_BOTELLA_S,
        CUR_LANZAR_CUCHILLO_S,
        CUR_PUNTO_PARACAIDAS_S,
        CUR_ESPEJO_S,
        CUR_GARFIO_S,
        /// <summary>
        /// The trailing numbers are the implicit values counted from CUR_NULO_S = 0; adding,
        /// removing or reordering any member above shifts these and every later value, and these
        /// comments would then no longer match.
        /// </summary>
        CUR_BOMBA_HUMO_S,           //87
        CUR_BOMBA_GAS_S,            //88
        CUR_SENSIBLE_CARGAR_CUERPO, //89
        CUR_USAR_BOTELLA_NARCOTIZADA_S, //90
        CUR_COMIDA_PERRO_NARCOTIZADA_S, //91
        CUR_ESCALA_DE_SABANAS_S,        //92
        /// <summary>
        /// With CUR_ESCALA_DE_SABANAS_S at 92, NUM_CLS is 93, the number of members before it; it
        /// has to stay last to keep that meaning.
        /// </summary>
        NUM_CLS

    };
}
