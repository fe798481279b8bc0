/// <summary>
/// Queues face-animation requests for HUD character portraits and plays them through GameHudFaces.
/// Requests wait in a linked list; Set_SiguientePeticion pops the first into the active sequence,
/// keeps a copy of the previous one, picks transition frames and starts the face animation. Draw,
/// also reached through Run, replays the active animation when the face has stopped, or moves to
/// the next request when the stopped one is not talk, idle or effort. Init must run before any
/// request, since it creates the list and fetches the sequence manager from Globals.g_pJuego.
/// TPosVisor is a plain data holder for a viewer pose.
/// </summary>
public class TPosVisor
{
    public TPosVisor()
    {
    }

    public uint nEscenario;
    public uint iCamara;
    public TAngulo fInclinacion;
    public TAngulo fAngulo;
    public float fZoom;
    public TVector2 vPos;
};
public class CVisorSecuencias3D
{
    /// <summary>
    /// Transition frames given when the next request keeps the sequence id but changes the
    /// animation.
    /// </summary>
    private const int FRAMES_TRANSICION = 5;
    private TSecuencia3D m_pSecuenciaActiva;
    private CLinkedListPtr<TPeticionSecuencia3D> m_ListaPeticiones;
    private CBitmap m_pRender;
    private CGestorGeneralSecuencias3D m_pGestor;
    private float m_fZoom;
    private TVectorI2 m_vi2Pos;
    private TVectorI2 m_vi2PosIni;
    private bool m_bOk;
    public CVisorSecuencias3D()
    {
        this.m_bOk = false;
    }

    /// <summary>
    /// The request list is created after BorraVars, which nulls it, so requests only work after
    /// Init; the current and initial positions both start at (iX, iY).
    /// </summary>
    public int Init(int iX, int iY)
    {
        int iret = 0;
        this.End();
        this.BorraVars();
        if (iret == 0)
            this.m_bOk = true;
        else
            this.LiberaVars();
        this.m_ListaPeticiones = new CLinkedListPtr<TPeticionSecuencia3D>();
        this.m_pGestor = Globals.g_pJuego.m_pGestorGeneralSecuencias3DCaras;
        TVectorI2 posini;
        posini = new TVectorI2();
        posini.x = iX;
        posini.y = iY;
        this.Set_PosicionIni(posini);
        this.Set_Posicion(posini);
        if (!this.IsOk())
            return 1;
        return 0;
    }

    public virtual void End()
    {
        if (this.m_bOk)
        {
            this.LiberaVars();
            this.m_bOk = false;
        }
    }

    /// <summary>
    /// With nothing active or bForzar set, the queue is cleared and the new request starts at once;
    /// bDoblePeticion also clears the queue but only queues. Otherwise the request waits: with
    /// sequence 2 active, an unforced anim 5 waits until Draw finds the face stopped on an
    /// animation other than talk, idle or effort. Returns false only before Init.
    /// </summary>
    public bool PedirSecuencia(int _IdSec3D, int IdAnim, bool bCacheable = false, uint uIncRojos = 0, bool bForzar = false, bool bDoblePeticion = false)
    {
        bool bRet = false;
        if (this.IsOk())
        {
            bool bSecSig = bForzar || m_pSecuenciaActiva == null;
            if (bSecSig || bDoblePeticion)
                this.DestruirListaPeticiones();
            TPeticionSecuencia3D pet;
            pet = new TPeticionSecuencia3D();
            pet.Secuencia.IdSec3D = _IdSec3D;
            pet.Secuencia.IdAnimacion = IdAnim;
            pet.Secuencia.uFrameActual = 0;
            pet.Secuencia.uFramesTransicion = 0;
            pet.Secuencia.bCacheable = bCacheable;
            pet.Secuencia.uIncRojos = uIncRojos;
            pet.bForzar = bForzar;
            this.m_ListaPeticiones.InsUltimo(pet);
            if (bSecSig)
                this.Set_SiguientePeticion(true, bDoblePeticion);
            bRet = true;
        }

        return bRet;
    }

    /// <summary>
    /// The first request clears the queue; the optional second, for the same sequence id, is queued
    /// unforced behind it and waits for Draw to advance. Returns true whenever initialised,
    /// whatever the inner calls return.
    /// </summary>
    public bool PedirSecuencias(int uIdSec3D, int IdAnim, bool bCacheable = false, uint uIncRojos = 0, bool bForzar = false, int IdAnim2 = -1, bool bCacheable2 = false, uint uIncRojos2 = 0)
    {
        bool bRet = false;
        if (this.IsOk())
        {
            this.PedirSecuencia(uIdSec3D, IdAnim, bCacheable, uIncRojos, bForzar, true);
            if (IdAnim2 != -1)
                this.PedirSecuencia(uIdSec3D, IdAnim2, bCacheable2, uIncRojos2);
            bRet = true;
        }

        return bRet;
    }

    /// <summary>
    /// Drops queued and active requests; GameHudFaces is not called, so a face already playing is
    /// not stopped here.
    /// </summary>
    public void QuitarTodasSecuencias()
    {
        this.DestruirListaPeticiones();
        this.m_pSecuenciaActiva = null;
    }

    public void Run()
    {
        this.Draw(null);
    }

    public void Draw(CRenderContext prc)
    {
        if (this.IsOk() && this.m_pSecuenciaActiva != null)
        {
            uint uActual = this.m_pSecuenciaActiva.uFrameActual;
            uint uTransicion = this.m_pSecuenciaActiva.uFramesTransicion;
            IdAliado.Val _IdCharacter = TablaAnimsCarasInterfaz.GetCharacterIdFromFaceId((TIdSecuencia3D)this.m_pSecuenciaActiva.IdSec3D);
            // Acts only once the HUD face has stopped animating; while it plays, nothing happens.
            if (!GameHudFaces.Instance().IsFaceAnimating(_IdCharacter))
            {
                FaceAnimationIndex _Anim = (FaceAnimationIndex)this.m_pSecuenciaActiva.IdAnimacion;
                if (_Anim != FaceAnimationIndex.TALK && _Anim != FaceAnimationIndex.IDLE && _Anim != FaceAnimationIndex.EFFORT)
                {
                    // play idle animation by default
                    // sometimes an animation message does not arrive and the faces get stuck playing a
                    // non idle animation
                    this.Set_SiguientePeticion(false);
                    return;
                }
                    
                // Talk, idle and effort are restarted each time they end, so they keep playing
                // until another request replaces them.
                GameHudFaces.Instance().PlayFaceAnimation(_IdCharacter, _Anim);
            }
        }
    }

    public TVectorI2 Get_Posicion()
    {
        return this.m_vi2Pos;
    }

    public TVectorI2 Get_PosicionIni()
    {
        return this.m_vi2PosIni;
    }

    public CBitmap Get_Render()
    {
        return this.m_pRender;
    }

    public bool Get_ConCaras3D()
    {
        return this.m_pGestor.GetConCaras3D();
    }

    /// <summary>
    /// Non-positive values and calls before Init leave the zoom unchanged; Init starts it at 1.0.
    /// </summary>
    public void Set_Zoom(float fZoom)
    {
        if (this.IsOk())
        {
            if (fZoom > 0.0F)
                this.m_fZoom = fZoom;
        }
    }

    public void Set_Posicion(TVectorI2 vi2P)
    {
        this.m_vi2Pos.x = vi2P.x;
        this.m_vi2Pos.y = vi2P.y;
    }

    public void Set_PosicionIni(TVectorI2 vi2P)
    {
        this.m_vi2PosIni.x = vi2P.x;
        this.m_vi2PosIni.y = vi2P.y;
    }

    private void BorraVars()
    {
        this.m_pSecuenciaActiva = null;
        this.m_ListaPeticiones = null;
        this.m_pRender = null;
        this.m_fZoom = 1.0F;
        // m_SecuenciaAnterior is created at its declaration, so it exists here; -1 marks that
        // there is no previous sequence.
        this.m_SecuenciaAnterior.IdSec3D = -1;
    }

    private void LiberaVars()
    {
        if (this.m_pSecuenciaActiva != null)
            this.m_pSecuenciaActiva = null;
        this.DestruirListaPeticiones();
        this.m_ListaPeticiones = null;
    }

    private TSecuencia3D m_SecuenciaAnterior = new TSecuencia3D();
    private CLinkedListPtrIterator<TPeticionSecuencia3D> m_TPeticionSecuencia3D_Iterador = new CLinkedListPtrIterator<TPeticionSecuencia3D>();
    /// <summary>
    /// Called from PedirSecuencia, QuitarTodasSecuencias and LiberaVars; the list is emptied by
    /// Vaciar at the end.
    /// </summary>
    private void DestruirListaPeticiones()
    {
        this.m_TPeticionSecuencia3D_Iterador.Set(this.m_ListaPeticiones, true);
        while (!m_TPeticionSecuencia3D_Iterador.IsAtEnd)
        {
            TPeticionSecuencia3D p = (TPeticionSecuencia3D)this.m_TPeticionSecuencia3D_Iterador;
            this.m_TPeticionSecuencia3D_Iterador++;
        }

        this.m_TPeticionSecuencia3D_Iterador.End();
        this.m_ListaPeticiones.Vaciar();
    }

    /// <summary>
    /// With an empty queue the active sequence stays and only its frame is reset to 0. Otherwise
    /// the active one is copied into m_SecuenciaAnterior and the first queued request takes over.
    /// Example: previous sequence 2 anim 1, next sequence 2 anim 3 gives 5 transition frames; next
    /// sequence 4 anim 1 gives 0 and sets the previous sequence id to -1. Always returns true.
    /// </summary>
    private bool Set_SiguientePeticion(bool bForzada = false, bool bDoble = false)
    {
        if (this.IsOk())
        {
            if (this.m_ListaPeticiones.Cuenta() > 0)
            {
                int IdSecuenciaAnt = -1;
                int IdAnimacionAnt = -1;
                if (this.m_pSecuenciaActiva != null)
                {
                    IdAnimacionAnt = this.m_pSecuenciaActiva.IdAnimacion;
                    IdSecuenciaAnt = this.m_pSecuenciaActiva.IdSec3D;
                    this.m_SecuenciaAnterior.IdSec3D = this.m_pSecuenciaActiva.IdSec3D;
                    this.m_SecuenciaAnterior.IdAnimacion = this.m_pSecuenciaActiva.IdAnimacion;
                    this.m_SecuenciaAnterior.uFrameActual = this.m_pSecuenciaActiva.uFrameActual;
                    this.m_SecuenciaAnterior.bCacheable = this.m_pSecuenciaActiva.bCacheable;
                    this.m_SecuenciaAnterior.uIncRojos = this.m_pSecuenciaActiva.uIncRojos;
                    this.m_pSecuenciaActiva = null;
                }

                TPeticionSecuencia3D pPet = null;
                if (this.m_ListaPeticiones.SacaPrimero(ref pPet))
                {
                    this.m_pSecuenciaActiva = pPet.Secuencia;
                    if (pPet.Secuencia.IdSec3D != IdSecuenciaAnt)
                        this.m_SecuenciaAnterior.IdSec3D = -1;
                    if (pPet.Secuencia.IdSec3D == IdSecuenciaAnt && pPet.Secuencia.IdAnimacion != IdAnimacionAnt)
                        this.m_pSecuenciaActiva.uFramesTransicion = FRAMES_TRANSICION;
                    else
                        this.m_pSecuenciaActiva.uFramesTransicion = 0;
                    IdAliado.Val _IdCharacter = TablaAnimsCarasInterfaz.GetCharacterIdFromFaceId((TIdSecuencia3D)this.m_pSecuenciaActiva.IdSec3D);
                    FaceAnimationIndex _Anim = (FaceAnimationIndex)this.m_pSecuenciaActiva.IdAnimacion;
                    GameHudFaces.Instance().PlayFaceAnimation(_IdCharacter, _Anim);
                }
            }

            if (this.m_pSecuenciaActiva != null)
                this.m_pSecuenciaActiva.uFrameActual = 0;
        }

        return true;
    }

    private bool IsOk()
    {
        return this.m_bOk;
    }
}
