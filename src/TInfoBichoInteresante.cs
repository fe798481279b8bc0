/*
 * Holds a CBicho reference and three info objects built with each instance.
 */
using UnityEngine;

public class TInfoBichoInteresante {
    public CBicho pBicho;
    public void RellenaValoresPorDefecto() {
        // Resets only pBicho; the three info objects keep their contents.
        pBicho = null;
    }
    public TInfoUsable InfoUsable = new TInfoUsable();
    public TVallaInteresante InfoValla = new TVallaInteresante();
    public TFachadaInteresante InfoFachada = new TFachadaInteresante();
}
