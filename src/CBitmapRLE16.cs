using UnityEngine;

// CBitmapRLE16
//
public class CBitmapRLE16 : CBitmap {


    // Definiciones               
    // flags locales del Bitmap RLE16 
    public const int RUN_TYPE_TRANS = 0x00;
    /// <summary>
    /// The run-type codes differ from the RLC and RLE classes, where SOLID is 1; do not mix
    /// constants across formats.
    /// </summary>
    public const int RUN_TYPE_ALIAS1 = 0x01;
    public const int RUN_TYPE_SOLID = 0x02;
    public const int RUN_TYPE_ALIAS2 = 0x03;

    // mascara comun
    public const int RUN_TYPE_MASK = 0x03;

    //---------------------------------------------------------------
    // Public member functions.
    //---------------------------------------------------------------
    public CBitmapRLE16() {

    }

    public int Init(uint uWidth, uint uHeight, uint uDataLen) { return 0; }
    public int ReInit(uint uWidth, uint uHeight, uint uDataLen) { return 0; }
    public int InitCluster(uint uWidth, uint uHeight, uint uDataLen) { return 0; }
    public void SetOffset(uint uScan, uint uOffset) { }
    public void SetData(object pData, uint uDataLen) { }

    //###############################################
    // HABRIA Q REDEFINIR ESTOS DOS METODOPS DE CBITMAP
    public override bool EsTexelTransparente(uint x, uint y) {
        return true;
    }

    //LEER DATOS GLOBALES
    public bool AsignadoDeCluster() { return true; }
    // Get size of data buffer.
    //###### USADO PARA COPIAR EL CLUSTER EN DATOS DIBUJABLES #####
    public object GetDataBuffer() { return null; }
    public uint GetBufferSize() { return 0; }

    // Returns offset in DataBuffer for a given scan.
    public ushort[] GetScanData(uint uScan) {

        return null;
    }
}//end::CBitmapRLE16
