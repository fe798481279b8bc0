using System.Runtime.CompilerServices;

public class TPosicionInicialVisores {

 // datos de la posicion inicial del visor
     public int  iEscenario; // posicion del visor en el mundo
     public TVector3 Pos;
     public int iCamara;

     public float fInclinacion;
     public float fAngulo;

     public int Serialise(ISavRW _pRW)
     {
       iEscenario = _pRW.savType(iEscenario);
       Pos = _pRW.savType(Pos);
       iCamara = _pRW.savType(iCamara);
       fInclinacion = _pRW.savType(fInclinacion);
       fAngulo = _pRW.savType(fAngulo);
       return 0;
     }
}
