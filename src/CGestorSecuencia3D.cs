using TCaraEstilo = System.UInt32;

//------------------------------------------------------------------------------
public class TAspectoSecuenciaGestor : ISavRWSerialise
{
	//------------------------------------------------------------------------------
	public int iIdAspecto;

	//------------------------------------------------------------------------------
	public int Serialise(ISavRW _pRW)
	{
		// Only the aspect id is saved.
		iIdAspecto = _pRW.savType(iIdAspecto);

		return (0);
	}
};

//------------------------------------------------------------------------------
public class TSecuencia3D
{
	//------------------------------------------------------------------------------
	public int IdSec3D;
	public int IdAnimacion;
	/// <summary>
	/// Both transition and current frame are counted in frames, not time.
	/// </summary>
	public uint uFramesTransicion;  // Cuantos frames tardará en hacer la transicion de los movimientos de entrada (anterior) y salida (normal) de esta secuencia3D.
	public uint uFrameActual;       // Frame donde nos encontramos ahora (posición en la secuencia de entrada, normal, salida.. para esta secuencia3D en concreto).
	public bool bCacheable;         // La secuencia del gestor se está activa?
	/// <summary>
	/// Zero means the frame is not yet in the zoom cache; otherwise it holds the frame number that
	/// was stored there.
	/// </summary>
	public uint uIncRojos;          // Valor para que en el buffer del Zoom se indique que este frame se ha incorporado o no ya a staticBitmapsRojosZoomConCaras (0 si no se ha incorporado porque es acción normal) o cuando se ha incorporado esta variable es el nFrame que se incorporó en el staticBitmapsRojosZoomConCaras y que quedó cacheado.
};

//------------------------------------------------------------------------------
public class TSecuencia3DGestor
{
	//------------------------------------------------------------------------------
	public TSecuencia3D Secuencia = new TSecuencia3D();
	public CSecuencia3D pSecuencia3D;

	public CBitmap m_pBitmapSinCaras3D;
	public uint uTotalFrames;
	/// <summary>
	/// Counts of cached frames match the two bitmap sets below, one for normal size and one for
	/// zoom.
	/// </summary>
	public uint uFramesCacheados;
	public uint uFramesCacheadosZoom;
	public CDynamicSet<CBitmap> m_ListaBitmapsCacheados;
	public CDynamicSet<CBitmap> m_ListaBitmapsCacheadosZoom;
};

//------------------------------------------------------------------------------
public class TPeticionSecuencia3D
{
	//------------------------------------------------------------------------------
	public TSecuencia3D Secuencia = new TSecuencia3D();
	/// <summary>
	/// Asks for the sequence to be applied even if another is running.
	/// </summary>
	public bool bForzar;
};

//------------------------------------------------------------------------------
public class TSecuencia3DGestorCompleta
{
	//------------------------------------------------------------------------------
	public CDynamicSet<TSecuencia3DGestor> Lista;
	public int Aspecto;
	/// <summary>
	/// Pixel offset of the complete sequence set when drawn.
	/// </summary>
	public int m_DespX;
	public int m_DespY;
};
