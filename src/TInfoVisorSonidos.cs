/*
 * Holds a sound viewer's state: active flag, vision rectangle, world transform, zoom values and
 * scenario index. It saves and loads these fields in a fixed order, which must be the same for
 * writing and reading.
 */
using UnityEngine;

public class TInfoVisorSonidos : ISavRWSerialise
{
	public bool m_Activa;

	public TRect m_RectVision;

	public CTransformacionMundo m_TransformacionMundo = new CTransformacionMundo();

	public float m_fZoomVolume;

	public float m_fZoom;

	public int m_iEscenario;

	public int Serialise(ISavRW _pRW)
	{
		m_Activa = _pRW.savType(m_Activa);
		m_RectVision = _pRW.savType(m_RectVision);
		m_TransformacionMundo.Serialise(_pRW);
		m_fZoomVolume = _pRW.savType(m_fZoomVolume);
		m_fZoom = _pRW.savType(m_fZoom);
		m_iEscenario = _pRW.savType(m_iEscenario);
		return 0;
	}
}
