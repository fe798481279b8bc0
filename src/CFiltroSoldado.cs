/*
 * Keeps per-joint rotation overrides for a soldier skeleton and hands them to the engine through
 * the CFiltroInfoRotacional overrides. Each posture method (tilt, bend, look, aim) releases its
 * earlier capture bits in m_uCapturas. It then sets new bits and writes target angles and flag
 * bits into the TInfoCaptura slot of each affected joint, found through the shared m_TablaIndices
 * table. The constructor must run before any slot lookup because it fills that table. Init then
 * sets ranges and principal axes for the root, joints 1 and 3, m_nJointCabeza and
 * m_nJointHombroDe. On the engine side, HayFiltroJoint reports a filter only for local joint 0,
 * and GetUnityJointModifier turns the root's stored X and Y angles into a Unity rotation while a
 * parent model is attached.
 */
using Unity.Mathematics;
using UnityEngine;

/// <summary>
/// Rotation filter for the soldier skeleton. Joint numbers are local (0 to 19); the engine's
/// numbering is shifted by SKELETON_JOINT_OFFSET, and only ten joints have a slot in
/// m_aInfoJoints, reached through m_TablaIndices.
/// </summary>
public class CFiltroSoldado : CFiltroInfoRotacional
{
	/// <summary>
	/// HayFiltroJoint and GetUnityJointModifier subtract the literal 19 rather than this constant,
	/// so a change here must be made there too.
	/// </summary>
	private const int SKELETON_JOINT_OFFSET = 19;
	private const int JOINT_ROOT = 0;
	private const int JOINT_CADERA = 1;
	private const int JOINT_TRONCO = 2;
	private const int JOINT_TRONCO1 = 3;
	private const int JOINT_CUELLO = 4;
	private const int JOINT_CABEZA = 5;
	private const int JOINT_CLAVICULA_IZ = 6;
	private const int JOINT_HOMBRO_IZ = 7;
	private const int JOINT_CODO_IZ = 8;
	private const int JOINT_MUNECA_IZ = 9;
	private const int JOINT_CLAVICULA_DE = 10;
	private const int JOINT_HOMBRO_DE = 11;
	private const int JOINT_CODO_DE = 12;
	private const int JOINT_MUNECA_DE = 13;
	private const int JOINT_FEMUR_IZ = 14;
	private const int JOINT_RODILLA_IZ = 15;
	private const int JOINT_TOBILLO_IZ = 16;
	private const int JOINT_FEMUR_DE = 17;
	private const int JOINT_RODILLA_DE = 18;
	private const int JOINT_TOBILLO_DE = 19;
	private const int MAX_JOINTS = 20;
	/// <summary>
	/// Slot numbers in m_aInfoJoints; the constructor's table fill must agree with them, and
	/// JOINT_INDICE_MAX sizes the array.
	/// </summary>
	private const int INDICE_JOINT_ROOT = 0;
	private const int INDICE_JOINT_CADERA = 1;
	private const int INDICE_JOINT_TRONCO1 = 2;
	private const int INDICE_JOINT_CABEZA = 3;
	private const int INDICE_JOINT_HOMBRO_IZ = 4;
	private const int INDICE_JOINT_HOMBRO_DE = 5;
	private const int INDICE_JOINT_FEMUR_IZ = 6;
	private const int INDICE_JOINT_FEMUR_DE = 7;
	private const int INDICE_JOINT_CODO_DE = 8;
	private const int INDICE_JOINT_MUNECA_DE = 9;
	private const int JOINT_INDICE_MAX = 10;
	/// <summary>
	/// Bitmask of captured joints with one bit per local joint number, where bit n is 1u &lt;&lt;
	/// n, so joints 0 to 19 fit in 32 bits. AddCaptura sets bits, ReleaseCaptura clears them and
	/// SetCaptura replaces the whole mask.
	/// </summary>
	private uint m_uCapturas;
	/// <summary>
	/// Local joint numbers used by the posture methods. Init sets them to 0, 5 and 11. Any value
	/// given through the setters must be a mapped joint, because it is looked up in m_TablaIndices
	/// and also used as the shift count in 1u &lt;&lt; n.
	/// </summary>
	private uint m_nJointRaiz;
	private uint m_nJointCabeza;
	private uint m_nJointHombroDe;
	/// <summary>
	/// One TInfoCaptura per mapped joint, ten in all; the entries are class instances, so the
	/// methods below change them in place.
	/// </summary>
	private CFiltroSoldado.TInfoCaptura[] m_aInfoJoints = Arrays.NewArray<CFiltroSoldado.TInfoCaptura>(JOINT_INDICE_MAX);
	private float m_fAlfaEnVehiculo;
	private float m_fBetaEnVehiculo;
	/// <summary>
	/// While this is non-null, GetUnityJointModifier may apply the root's vehicle rotation.
	/// </summary>
	private CModelo_Objetos3d m_pModeloObjeto3DPadre;
	/// <summary>
	/// Maps a local joint number to its slot in m_aInfoJoints, with -1 for joints that have no
	/// slot. GetIndice casts the entry to uint with no check, so only mapped joints (0, 1, 3, 5, 7,
	/// 11, 12, 13, 14, 17) may be passed to any method that calls it.
	/// </summary>
	private static int[] m_TablaIndices = new int[]
	{
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1,
		-1
	};
	private static bool m_bInitTablaIndices = false;
	public CFiltroSoldado()
	{
		// Only the first instance fills the shared static table; later instances reuse its
		// entries.
		if (!CFiltroSoldado.m_bInitTablaIndices)
		{
			CFiltroSoldado.m_TablaIndices[0] = 0;
			CFiltroSoldado.m_TablaIndices[1] = 1;
			CFiltroSoldado.m_TablaIndices[3] = 2;
			CFiltroSoldado.m_TablaIndices[5] = 3;
			CFiltroSoldado.m_TablaIndices[7] = 4;
			CFiltroSoldado.m_TablaIndices[JOINT_HOMBRO_DE] = 5;
			CFiltroSoldado.m_TablaIndices[JOINT_FEMUR_IZ] = 6;
			CFiltroSoldado.m_TablaIndices[JOINT_FEMUR_DE] = 7;
			CFiltroSoldado.m_TablaIndices[JOINT_CODO_DE] = INDICE_JOINT_CODO_DE;
			CFiltroSoldado.m_TablaIndices[JOINT_MUNECA_DE] = INDICE_JOINT_MUNECA_DE;
			CFiltroSoldado.m_bInitTablaIndices = true;
		}
		// A new filter starts with no joints captured and no parent model.
		this.m_uCapturas = 0u;
		this.m_pModeloObjeto3DPadre = null;
	}
	/// <summary>
	/// Must run after construction and before the posture methods that read m_nJointRaiz,
	/// m_nJointCabeza and m_nJointHombroDe. Each SetRango call also sets that axis's flag bit. As a
	/// result, joints 1 and 3 carry X, Y and Z flags, even though their ±360° limits match the
	/// TInfoCaptura defaults.
	/// </summary>
	public void Init()
	{
		this.m_nJointRaiz = 0u;
		this.m_nJointCabeza = 5u;
		this.m_nJointHombroDe = 11u;
		// The root's Y is limited to ±135° and made principal (Eje 2 sets EJE_Y_PRINCIPAL), so
		// CheckBounds scales any other flagged root axis by how close Y is to its limit.
		this.SetRangoEjeY(this.m_nJointRaiz, Base.RadDeGrados(135f), Base.RadDeGrados(-135f));
		this.SetEjePrincipal(this.m_nJointRaiz, 2u);
		this.SetRangoEjeX(1u, Base.RadDeGrados(360f), Base.RadDeGrados(-360f));
		this.SetRangoEjeY(1u, Base.RadDeGrados(360f), Base.RadDeGrados(-360f));
		this.SetRangoEjeZ(1u, Base.RadDeGrados(360f), Base.RadDeGrados(-360f));
		this.SetRangoEjeX(3u, Base.RadDeGrados(360f), Base.RadDeGrados(-360f));
		this.SetRangoEjeY(3u, Base.RadDeGrados(360f), Base.RadDeGrados(-360f));
		this.SetRangoEjeZ(3u, Base.RadDeGrados(360f), Base.RadDeGrados(-360f));
		// m_nJointCabeza gets only a Z range of ±135°, with Z as principal axis. m_nJointHombroDe
		// gets Y ±180° and an uneven Z range from -60° to 160°.
		this.SetRangoEjeZ(this.m_nJointCabeza, Base.RadDeGrados(135f), Base.RadDeGrados(-135f));
		this.SetEjePrincipal(this.m_nJointCabeza, 4u);
		this.SetRangoEjeY(this.m_nJointHombroDe, Base.RadDeGrados(180f), Base.RadDeGrados(-180f));
		this.SetRangoEjeZ(this.m_nJointHombroDe, Base.RadDeGrados(160f), Base.RadDeGrados(-60f));
	}
	public void SetJointRaiz(uint nJoint)
	{
		this.m_nJointRaiz = nJoint;
	}
	public void SetJointCabeza(uint nJoint)
	{
		this.m_nJointCabeza = nJoint;
	}
	public void SetJointHombroDe(uint nJoint)
	{
		this.m_nJointHombroDe = nJoint;
	}
	/// <summary>
	/// The subtraction is unsigned, so engine joints below 19 wrap to large values and give false.
	/// Only local joint 0 with capture bit 0 set reports a filter, whatever m_nJointRaiz holds.
	/// </summary>
	public override bool HayFiltroJoint(uint uJoint)
	{
		uJoint -= 19u;
		return uJoint == 0u && ((this.m_uCapturas & 1u) != 0u);
	}
	public override bool HayFiltroMaterial(uint uMat)
	{
		return false;
	}
	public override bool HayAlgunFiltroMaterial()
	{
		return false;
	}
	/// <summary>
	/// Reads the three stored angles of a mapped joint.
	/// </summary>
	public void GetGiro(uint uJoint, ref float fEjeX, ref float fEjeY, ref float fEjeZ)
	{
		fEjeX = this.m_aInfoJoints[(int)this.GetIndice(uJoint)].fAngulo_Eje_X;
		fEjeY = this.m_aInfoJoints[(int)this.GetIndice(uJoint)].fAngulo_Eje_Y;
		fEjeZ = this.m_aInfoJoints[(int)this.GetIndice(uJoint)].fAngulo_Eje_Z;
	}
	/// <summary>
	/// Releases the capture bits of the root and of joints 1 and 3 (2u is 1u &lt;&lt; 1, 8u is 1u
	/// &lt;&lt; 3). The slots' flags and angles stay as they were.
	/// </summary>
	public void TerminaInclinacion()
	{
		this.ReleaseCaptura(1u << (int)this.m_nJointRaiz);
		this.ReleaseCaptura(2u);
		this.ReleaseCaptura(8u);
	}
	/// <summary>
	/// Tilts the root about Y. A non-zero value captures the root, stores the angle and marks it
	/// EJE_Y and ROT_RELATIVA. Zero leaves the root and joints 1 and 3 released.
	/// </summary>
	public void SetInclinacion(float fInclinacion)
	{
		this.TerminaInclinacion();
		if (fInclinacion != 0f)
		{
			this.ReleaseCaptura(2u);
			this.ReleaseCaptura(8u);
			this.AddCaptura(1u << (int)this.m_nJointRaiz);
			this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].fAngulo_Eje_Y = fInclinacion;
			this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].uFlags |= 2u;
			this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].uFlags |= 8u;
		}
	}
	/// <summary>
	/// Splits a tilt between joints 1 and 3 and captures both, even for zero inputs. Joint 3 stores
	/// the difference from joint 1: legs 0.2 and trunk 0.5 give 0.2 on joint 1 and 0.3 on joint 3.
	/// </summary>
	public void SetInclinacionMultiple(float fInclinacionPiernas, float fInclinacionTronco)
	{
		this.TerminaInclinacion();
		this.AddCaptura(2u);
		this.m_aInfoJoints[(int)this.GetIndice(1u)].fAngulo_Eje_Y = fInclinacionPiernas;
		this.m_aInfoJoints[(int)this.GetIndice(1u)].uFlags |= 2u;
		this.m_aInfoJoints[(int)this.GetIndice(1u)].uFlags |= 8u;
		this.AddCaptura(8u);
		this.m_aInfoJoints[(int)this.GetIndice(3u)].fAngulo_Eje_Y = fInclinacionTronco - fInclinacionPiernas;
		this.m_aInfoJoints[(int)this.GetIndice(3u)].uFlags |= 2u;
		this.m_aInfoJoints[(int)this.GetIndice(3u)].uFlags |= 8u;
	}
	/// <summary>
	/// Writes fBeta to the root's X and fAlfa to its Y, then sets EJE_X, EJE_Y and
	/// ROT_RELATIVA_A_PADRE, the flag that GetUnityJointModifier checks. With both inputs zero the
	/// root stays released, but flags set by an earlier call remain in the slot.
	/// </summary>
	public void SetInclinacionEnVehiculo(float fAlfa, float fBeta)
	{
		this.TerminaInclinacion();
		if (fAlfa != 0f || fBeta != 0f)
		{
			this.AddCaptura(1u << (int)this.m_nJointRaiz);
			this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].fAngulo_Eje_X = fBeta;
			this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].fAngulo_Eje_Y = fAlfa;
			this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].uFlags |= 2u;
			this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].uFlags |= 1u;
			this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].uFlags |= 16u;
		}
	}
	/// <summary>
	/// Releases joints 14, 17, 11 and 7 (16384 = 1u &lt;&lt; 14, 131072 = 1u &lt;&lt; 17, 2048 = 1u
	/// &lt;&lt; 11, 128 = 1u &lt;&lt; 7).
	/// </summary>
	public void TerminaEncorvamiento()
	{
		this.ReleaseCaptura(16384u);
		this.ReleaseCaptura(131072u);
		this.ReleaseCaptura(2048u);
		this.ReleaseCaptura(128u);
	}
	/// <summary>
	/// Bends joints 14 and 17 by fPiernas and joints 7 and 11 by fBrazos about Z, with mirrored
	/// signs. For example, fPiernas 0.4 gives joint 14 +0.4 and joint 17 -0.4. If both inputs are
	/// zero, all four joints stay released.
	/// </summary>
	public void SetEncorvamiento(float fPiernas, float fBrazos)
	{
		this.TerminaEncorvamiento();
		if (fPiernas != 0f || fBrazos != 0f)
		{
			this.AddCaptura(1u << 14);
			this.AddCaptura(1u << 17);
			this.AddCaptura(1u << 7);
			this.AddCaptura(1u << 11);
			this.m_aInfoJoints[(int)this.GetIndice(14u)].fAngulo_Eje_Z = fPiernas;
			this.m_aInfoJoints[(int)this.GetIndice(17u)].fAngulo_Eje_Z = -fPiernas;
			this.m_aInfoJoints[(int)this.GetIndice(7u)].fAngulo_Eje_Z = fBrazos;
			this.m_aInfoJoints[(int)this.GetIndice(11u)].fAngulo_Eje_Z = -fBrazos;
			this.m_aInfoJoints[(int)this.GetIndice(14u)].uFlags |= 4u;
			this.m_aInfoJoints[(int)this.GetIndice(17u)].uFlags |= 4u;
			this.m_aInfoJoints[(int)this.GetIndice(7u)].uFlags |= 4u;
			this.m_aInfoJoints[(int)this.GetIndice(11u)].uFlags |= 4u;
		}
	}
	/// <summary>
	/// Only toggles the capture bit of m_nJointCabeza; the angle comes from MiraAPunto or
	/// MiraAAngulo.
	/// </summary>
	public void IniciaMirar()
	{
		this.AddCaptura(1u << (int)this.m_nJointCabeza);
	}
	public void TerminaMirar()
	{
		this.ReleaseCaptura(1u << (int)this.m_nJointCabeza);
	}
	/// <summary>
	/// Takes atan2 of the y and x parts of the SubVector difference, subtracts AnguloBicho, and
	/// stores three times the result on the Z of m_nJointCabeza while clearing its Y. A relative
	/// angle of 0.1 rad gives Z = 0.3.
	/// </summary>
	public void MiraAPunto(TVector3 PosicionBicho, TAngulo AnguloBicho, TVector3 Posicion)
	{
		TVector3 vDiferencia = default(TVector3);
		TAngulo tAnguloRelativo = default(TAngulo);
		GlobalMembers.SubVector(ref vDiferencia, PosicionBicho, Posicion);
		tAnguloRelativo.SetAtan2(vDiferencia.y, vDiferencia.x);
		tAnguloRelativo.SetResta(tAnguloRelativo, AnguloBicho);
		this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointCabeza)].fAngulo_Eje_Y = 0f;
		this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointCabeza)].fAngulo_Eje_Z = 3f * tAnguloRelativo.GetRadianes();
	}
	/// <summary>
	/// Stores the negated angle on Z and leaves Y as it was.
	/// </summary>
	public void MiraAAngulo(TAngulo AnguloVision)
	{
		this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointCabeza)].fAngulo_Eje_Z = -AnguloVision.GetRadianes();
	}
	/// <summary>
	/// FijaEjeZ arms the root's fixed-Z mode. SetGiroEjeZFijo writes Z only while the mode is
	/// armed. QuitaEjeZ disarms it without clearing the stored vector or angle.
	/// </summary>
	public void FijaEjeZ(TVector3 pv3EjeZ)
	{
		this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].bEjeZFijo = true;
		this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].v3EjeZ = pv3EjeZ;
	}
	public void SetGiroEjeZFijo(TAngulo aAngulo)
	{
		if (this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].bEjeZFijo)
		{
			this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].fAngulo_Eje_Z = aAngulo.GetRadianes();
		}
	}
	public void QuitaEjeZ()
	{
		this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointRaiz)].bEjeZFijo = false;
	}
	/// <summary>
	/// Captures m_nJointHombroDe and sets bLock on the slots of joints 12 and 13; TerminaApuntar
	/// undoes both.
	/// </summary>
	public void IniciaApuntar()
	{
		this.AddCaptura(1u << (int)this.m_nJointHombroDe);
		this.m_aInfoJoints[(int)this.GetIndice(12u)].bLock = true;
		this.m_aInfoJoints[(int)this.GetIndice(13u)].bLock = true;
	}
	public void TerminaApuntar()
	{
		this.ReleaseCaptura(1u << (int)this.m_nJointHombroDe);
		this.m_aInfoJoints[(int)this.GetIndice(12u)].bLock = false;
		this.m_aInfoJoints[(int)this.GetIndice(13u)].bLock = false;
	}
	/// <summary>
	/// Stores 90° on the Y of m_nJointHombroDe, and on its Z the atan2 of the difference vector's y
	/// and x parts. The SubVector arguments are in the reverse order of MiraAPunto's.
	/// </summary>
	public void ApuntaAPunto(TVector3 PosicionBicho, TAngulo AnguloBicho, TVector3 Posicion)
	{
		TVector3 vDiferencia = default(TVector3);
		TAngulo tRumbo = default(TAngulo);
		TAngulo tElevacion = default(TAngulo);
		GlobalMembers.SubVector(ref vDiferencia, Posicion, PosicionBicho);
		tRumbo.SetAtan2(vDiferencia.y, vDiferencia.x);
		tElevacion.SetAtan2(vDiferencia.z, math.sqrt(vDiferencia.y * vDiferencia.y + vDiferencia.x * vDiferencia.x));
		tElevacion.SetSuma(tElevacion, TAngulo.MakeAnguloGrados(60f));
		this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointHombroDe)].fAngulo_Eje_Y = Base.RadDeGrados(90f);
		this.m_aInfoJoints[(int)this.GetIndice(this.m_nJointHombroDe)].fAngulo_Eje_Z = tRumbo.GetRadianes();
	}
	/// <summary>
	/// Attaching a model is one of the two conditions GetUnityJointModifier needs before it
	/// replaces the root rotation.
	/// </summary>
	public void EnganchaModeloObjeto3D(CModelo_Objetos3d pModelo3D)
	{
		this.m_pModeloObjeto3DPadre = pModelo3D;
	}
	public void DesenganchaModeloObjeto3D()
	{
		this.m_pModeloObjeto3DPadre = null;
	}
	public bool EnganchadoModeloObjeto3D()
	{
		return this.m_pModeloObjeto3DPadre != null;
	}
	/// <summary>
	/// Replaces the whole capture mask, unlike AddCaptura and ReleaseCaptura, which change only the
	/// given bits.
	/// </summary>
	protected void SetCaptura(uint uCaptura)
	{
		this.m_uCapturas = uCaptura;
	}
	protected void ReleaseCaptura(uint uCaptura)
	{
		this.m_uCapturas &= ~uCaptura;
	}
	protected void AddCaptura(uint uCaptura)
	{
		this.m_uCapturas |= uCaptura;
	}
	/// <summary>
	/// Arguments come as (max, min). Each setter stores the pair and sets the axis flag (1, 2 or 4)
	/// that CheckBounds tests before clamping that axis.
	/// </summary>
	protected void SetRangoEjeX(uint uJoint, float fRangoMax, float fRangoMin)
	{
		this.m_aInfoJoints[(int)this.GetIndice(uJoint)].fMaxX = fRangoMax;
		this.m_aInfoJoints[(int)this.GetIndice(uJoint)].fMinX = fRangoMin;
		this.m_aInfoJoints[(int)this.GetIndice(uJoint)].uFlags |= 1u;
	}
	protected void SetRangoEjeY(uint uJoint, float fRangoMax, float fRangoMin)
	{
		this.m_aInfoJoints[(int)this.GetIndice(uJoint)].fMaxY = fRangoMax;
		this.m_aInfoJoints[(int)this.GetIndice(uJoint)].fMinY = fRangoMin;
		this.m_aInfoJoints[(int)this.GetIndice(uJoint)].uFlags |= 2u;
	}
	protected void SetRangoEjeZ(uint uJoint, float fRangoMax, float fRangoMin)
	{
		this.m_aInfoJoints[(int)this.GetIndice(uJoint)].fMaxZ = fRangoMax;
		this.m_aInfoJoints[(int)this.GetIndice(uJoint)].fMinZ = fRangoMin;
		this.m_aInfoJoints[(int)this.GetIndice(uJoint)].uFlags |= 4u;
	}
	protected void SetGiro(uint uJoint, float fEjeX, float fEjeY, float fEjeZ)
	{
		this.m_aInfoJoints[(int)this.GetIndice(uJoint)].fAngulo_Eje_X = fEjeX;
		this.m_aInfoJoints[(int)this.GetIndice(uJoint)].fAngulo_Eje_Y = fEjeY;
		this.m_aInfoJoints[(int)this.GetIndice(uJoint)].fAngulo_Eje_Z = fEjeZ;
	}
	/// <summary>
	/// Maps an axis flag (1, 2 or 4) to its principal flag (64, 128 or 256); any other value sets
	/// nothing. Calls with different axes leave several principal flags, and CheckBounds then takes
	/// X first, then Y, then Z.
	/// </summary>
	protected void SetEjePrincipal(uint uJoint, uint Eje)
	{
		if (Eje == 1u)
		{
			this.m_aInfoJoints[(int)this.GetIndice(uJoint)].uFlags |= 64u;
		}
		if (Eje == 2u)
		{
			this.m_aInfoJoints[(int)this.GetIndice(uJoint)].uFlags |= 128u;
		}
		if (Eje == 4u)
		{
			this.m_aInfoJoints[(int)this.GetIndice(uJoint)].uFlags |= 256u;
		}
	}
	/// <summary>
	/// Clamps a slot's angles in place. If a principal axis also has its range flag, it is clamped
	/// to its range first. Its factor is then its angle divided by the limit on the same side,
	/// which runs from 0 at rest to 1 at the limit when max is positive and min negative. The other
	/// flagged axes then get limits narrowed by that factor. Without such an axis, each flagged
	/// axis is clamped on its own.
	/// </summary>
	private void CheckBounds(CFiltroSoldado.TInfoCaptura pInfo)
	{
		if ((pInfo.uFlags & 64u) != 0u && (pInfo.uFlags & 1u) != 0u)
		{
			pInfo.fAngulo_Eje_X = this.AcotaAngulos(pInfo.fMinX, pInfo.fMaxX, pInfo.fAngulo_Eje_X);
			float fFactorX;
			if (pInfo.fAngulo_Eje_X >= 0f)
			{
				fFactorX = pInfo.fAngulo_Eje_X / pInfo.fMaxX;
			}
			else
			{
				fFactorX = pInfo.fAngulo_Eje_X / pInfo.fMinX;
			}
			if ((pInfo.uFlags & 2u) != 0u)
			{
				pInfo.fAngulo_Eje_Y = this.AcotaAnguloConFactor(pInfo.fMinY, pInfo.fMaxY, pInfo.fAngulo_Eje_Y, fFactorX);
			}
			if ((pInfo.uFlags & 4u) != 0u)
			{
				pInfo.fAngulo_Eje_Z = this.AcotaAnguloConFactor(pInfo.fMinZ, pInfo.fMaxZ, pInfo.fAngulo_Eje_Z, fFactorX);
				return;
			}
		}
		else if ((pInfo.uFlags & 128u) != 0u && (pInfo.uFlags & 2u) != 0u)
		{
			pInfo.fAngulo_Eje_Y = this.AcotaAngulos(pInfo.fMinY, pInfo.fMaxY, pInfo.fAngulo_Eje_Y);
			float fFactorY;
			if (pInfo.fAngulo_Eje_Y >= 0f)
			{
				fFactorY = pInfo.fAngulo_Eje_Y / pInfo.fMaxY;
			}
			else
			{
				fFactorY = pInfo.fAngulo_Eje_Y / pInfo.fMinY;
			}
			if ((pInfo.uFlags & 1u) != 0u)
			{
				pInfo.fAngulo_Eje_X = this.AcotaAnguloConFactor(pInfo.fMinX, pInfo.fMaxX, pInfo.fAngulo_Eje_X, fFactorY);
			}
			if ((pInfo.uFlags & 4u) != 0u)
			{
				pInfo.fAngulo_Eje_Z = this.AcotaAnguloConFactor(pInfo.fMinZ, pInfo.fMaxZ, pInfo.fAngulo_Eje_Z, fFactorY);
				return;
			}
		}
		else if ((pInfo.uFlags & 256u) != 0u && (pInfo.uFlags & 4u) != 0u)
		{
			pInfo.fAngulo_Eje_Z = this.AcotaAngulos(pInfo.fMinZ, pInfo.fMaxZ, pInfo.fAngulo_Eje_Z);
			float fFactorZ;
			if (pInfo.fAngulo_Eje_Z >= 0f)
			{
				fFactorZ = pInfo.fAngulo_Eje_Z / pInfo.fMaxZ;
			}
			else
			{
				fFactorZ = pInfo.fAngulo_Eje_Z / pInfo.fMinZ;
			}
			if ((pInfo.uFlags & 2u) != 0u)
			{
				pInfo.fAngulo_Eje_Y = this.AcotaAnguloConFactor(pInfo.fMinY, pInfo.fMaxY, pInfo.fAngulo_Eje_Y, fFactorZ);
			}
			if ((pInfo.uFlags & 1u) != 0u)
			{
				pInfo.fAngulo_Eje_X = this.AcotaAnguloConFactor(pInfo.fMinX, pInfo.fMaxX, pInfo.fAngulo_Eje_X, fFactorZ);
				return;
			}
		}
		else
		{
			if ((pInfo.uFlags & 1u) != 0u)
			{
				pInfo.fAngulo_Eje_X = this.AcotaAngulos(pInfo.fMinX, pInfo.fMaxX, pInfo.fAngulo_Eje_X);
			}
			if ((pInfo.uFlags & 2u) != 0u)
			{
				pInfo.fAngulo_Eje_Y = this.AcotaAngulos(pInfo.fMinY, pInfo.fMaxY, pInfo.fAngulo_Eje_Y);
			}
			if ((pInfo.uFlags & 4u) != 0u)
			{
				pInfo.fAngulo_Eje_Z = this.AcotaAngulos(pInfo.fMinZ, pInfo.fMaxZ, pInfo.fAngulo_Eje_Z);
			}
		}
	}
	/// <summary>
	/// Pulls the limit inward by up to 30% of itself as fFactor goes from 0 to 1. With fMax 1.0 and
	/// fFactor 0.5 the limit is 1.0 - 1.0*0.3*0.5 = 0.85, so 0.9 returns 0.85 and 0.8 passes
	/// unchanged. Negative angles use fMin the same way.
	/// </summary>
	private float AcotaAnguloConFactor(float fMin, float fMax, float fAngulo, float fFactor)
	{
		if (fAngulo >= 0f)
		{
			if (fAngulo >= fMax - fMax * 0.3f * fFactor)
			{
				return fMax - fMax * 0.3f * fFactor;
			}
		}
		else if (fAngulo < fMin - fMin * 0.3f * fFactor)
		{
			return fMin - fMin * 0.3f * fFactor;
		}
		return fAngulo;
	}
	/// <summary>
	/// Plain clamp to the range from fMin to fMax, with fMax tested first.
	/// </summary>
	private float AcotaAngulos(float fMin, float fMax, float fAngulo)
	{
		if (fAngulo > fMax)
		{
			return fMax;
		}
		if (fAngulo < fMin)
		{
			return fMin;
		}
		return fAngulo;
	}
	private uint GetIndice(uint uJoint)
	{
		return (uint)CFiltroSoldado.m_TablaIndices[(int)uJoint];
	}
	/// <summary>
	/// Joint numbers outside 0 to 19 throw on the array access instead of returning false.
	/// </summary>
	private bool EsJointUsable(uint uJoint)
	{
		return CFiltroSoldado.m_TablaIndices[(int)uJoint] != -1;
	}
	/// <summary>
	/// Converts the engine joint number to local and acts only on m_nJointRaiz, without checking
	/// its capture bit. If the root slot has ROT_RELATIVA_A_PADRE and a parent model is attached,
	/// aRotation is replaced by Euler degrees: negated X angle, Y angle and zero Z. Otherwise both
	/// refs keep their passed values. True is returned on every path.
	/// </summary>
	public override bool GetUnityJointModifier(int aJoint, ref Quaternion aRotation, ref Vector3 aTranslation)
	{
		aJoint -= 19;
		if (aJoint == this.m_nJointRaiz)
		{
			CFiltroSoldado.TInfoCaptura tInfoCaptura = this.m_aInfoJoints[(int)this.GetIndice((uint)aJoint)];
			if ((tInfoCaptura.uFlags & 16u) != 0u && this.m_pModeloObjeto3DPadre != null)
			{
				aRotation = Quaternion.Euler(-tInfoCaptura.fAngulo_Eje_X * Mathf.Rad2Deg, tInfoCaptura.fAngulo_Eje_Y * Mathf.Rad2Deg, 0f);
			}
		}
		return true;
	}
	/// <summary>
	/// Per-joint state: target angles, per-axis limits, a uFlags bitmask built from the constants
	/// below, and the lock and fixed-Z markers.
	/// </summary>
	public class TInfoCaptura
	{
		public float fAngulo_Eje_X;
		public float fAngulo_Eje_Y;
		public float fAngulo_Eje_Z;
		public float fMaxX;
		public float fMinX;
		public float fMaxY;
		public float fMinY;
		public float fMaxZ;
		public float fMinZ;
		public TVector3 Posicion;
		public TVector3 v3EjeZ;
		public uint uFlags;
		public bool bLock;
		public bool bEjeZFijo;
		/// <summary>
		/// Default limits are ±6.28318548f, a full turn in radians either way. No flags are set, so
		/// no axis is clamped until a SetRango call marks it.
		/// </summary>
		public TInfoCaptura()
		{
			this.uFlags = 0u;
			this.bLock = false;
			this.bEjeZFijo = false;
			this.fAngulo_Eje_Z = 0f;
			this.v3EjeZ = TVector3.Zero;
			this.fMaxX = 6.28318548f;
			this.fMaxY = 6.28318548f;
			this.fMaxZ = 6.28318548f;
			this.fMinX = -6.28318548f;
			this.fMinY = -6.28318548f;
			this.fMinZ = -6.28318548f;
		}
		/// <summary>
		/// EJE_X, EJE_Y and EJE_Z mark axes that have a range or were set by a posture method.
		/// ROT_RELATIVA is set by the tilt methods, ROT_RELATIVA_A_PADRE is read by
		/// GetUnityJointModifier, and the PRINCIPAL values are read by CheckBounds.
		/// </summary>
		public const uint EJE_X = 1u;
		public const uint EJE_Y = 2u;
		public const uint EJE_Z = 4u;
		public const uint ROT_RELATIVA = 8u;
		public const uint ROT_RELATIVA_A_PADRE = 16u;
		public const uint ROT_RELATIVA_A_EJE_Z = 32u;
		public const uint EJE_X_PRINCIPAL = 64u;
		public const uint EJE_Y_PRINCIPAL = 128u;
		public const uint EJE_Z_PRINCIPAL = 256u;
	}
}
