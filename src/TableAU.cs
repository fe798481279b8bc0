/*
 * Turns an IdAU.Val into its token string by using the id's numeric value as an index into a fixed
 * array of names, and gives null when the id falls outside the array.
 */
using UnityEngine;

public class TableAU
{
  /// <summary>
  /// Position is the lookup key: entry n is returned for the id whose value is n, so inserting,
  /// removing or reordering names moves every later id onto a different token.
  /// </summary>
  private static readonly string[] s_azTablaAUs = new string[]
  {
    "",
    "AUGoTo",
    "AUAcuchillar",
    "AUDispararArma",
    "AUUsarVehiculo",
    "AUUsarTransfer",
    "AUCoger",
    "AUManejarBomba",
    "AUManejarSenuelo",
    "AUPonerSenuelo",
    "AUEscalar",
    "AUSoltarBicho",
    "AUDetenido",
    "AUUsarEscala",
    "AULlevarMuerto",
    "AUNadar",
    "AUDistraerAleman",
    "AUSaltarValla",
    "AUBucear",
    "AUAgachaLevanta",
    "AUEncaramarse",
    "AUUsarArmaEstatica",
    "AUExaminar",
    "AUIrPegaoAPared",
    "AUEmborrachar",
    "AUReparar",
    "AULanzarGranada",
    "AUDetectarExplosivos",
    "AUMirarPorTransfer",
    "AUApuntarPorTransfer",
    "AUSaltarPorTransfer",
    "AUAbrirCajaFuerte",
    "AUTirarseDeCabeza",
    "AUCambiarPostura",
    "AUUsarInteriorVehiculo",
    "AUUsarAsientoConductor",
    "AUUsarAsientoArtillero",
    "AUUsarEscotilla",
    "AUUsarBotiquin",
    "AUUsarTenazas",
    "AUUsarSoplete",
    "AULanzallamas",
    "AUDispararRifle",
    "AUBazooka",
    "AUColarsePorTransfer",
    "AUPrismaticos",
    "AUSilbato",
    "AUUsarAscensor",
    "AUManejarExplosivos",
    "AUForzarCerradura",
    "AURomperCuello",
    "AUUsarJeringuilla",
    "AUDesactivarMinaMarina",
    "AUEsconderse",
    "AUEnterrarse",
    "AUTreparPared",
    "AUAtontar",
    "AUGolpearPared",
    "AUAbrirPuertaInterior",
    "AULanzarMolotov",
    "AUUsarRadio",
    "AUTreparCable",
    "AUPegarseABicho",
    "AUEmpujar",
    "AUComidaPerro",
    "AUUsarComidaPeces",
    "AUDispararArpon",
    "AULanzarTabaco",
    "AUTransportaObjeto",
    "AUUsarInterruptor",
    "AUDispararMetralleta",
    "AUSoltarEscalaEnrollable",
    "AUAmordazar",
    "AUDispararRifleCorto",
    "AUPonerCepo",
    "AUExcavarTrampaFoso",
    "AUTenderTrampaCable",
    "AUAsociarBombaATrampa",
    "AUPonerseTraje",
    "AULiberarChusma",
    "AUInterrogar",
    "AUDispararTirachinas",
    "AUUsarMuneco",
    "AUApostarse",
    "AUDerribarPuerta",
    "AULadrarDistraer",
    "AUInteractuar",
    "AUNarcotizar",
    "AUUsarBotella",
    "AUUsarTelefono",
    "AUSaltarParacaidas",
    "AULanzarCuchillo",
    "AUDeslumbrar",
    "AUUsarGarfio",
    "AUVolverDueno",
    "AUUsarBombaHumo",
    "AULlevarWhisky",
    "AUTocarFlauta",
    "AUActuarSobre",
    "AUAbrirPuertaConLlave",
    "AUDesactivarDetonador"
  };

  /// <summary>
  /// Returns the table entry for anId, or null when the id has no entry.
  /// </summary>
  public static string FindTokenAUPorId(IdAU.Val anId)
  {
    // Null stays the result for out-of-range ids, so callers must be ready for it.
    string tokenAuPorId = null;
    // Casting to uint folds the negative check into the upper-bound check: an id of -1 becomes
    // 4294967295, fails the comparison, and the method returns null.
    if ((uint) anId < (uint) TableAU.s_azTablaAUs.Length)
      tokenAuPorId = TableAU.s_azTablaAUs[(int) anId];
    return tokenAuPorId;
  }
}
