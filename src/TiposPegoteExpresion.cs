/// <summary>
/// Converts sticker numbers to sprite animation types through a fixed table of 26 entries. Entry i
/// holds sticker i, so both lookups index the table directly, and reordering entries would break
/// that match.
/// </summary>
public class TiposPegoteExpresion
{
	/// <summary>
	/// Links a sticker number to the animation played for it.
	/// </summary>
	private class ConversionPegotes
	{
		public int Pegote;

		public CGestorAnimacionSprites.TTipoAnimacion Animacion;
	}

	/// <summary>
	/// Entries 1 to 20 map to NUMERO_1 to NUMERO_20; for example, sticker 21 maps to ADMIRACION.
	/// </summary>
	private static ConversionPegotes[] TablaConversionPegotes = new ConversionPegotes[26]
	{
		new ConversionPegotes
		{
			Pegote = 0,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.SELECCION1
		},
		new ConversionPegotes
		{
			Pegote = 1,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_1
		},
		new ConversionPegotes
		{
			Pegote = 2,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_2
		},
		new ConversionPegotes
		{
			Pegote = 3,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_3
		},
		new ConversionPegotes
		{
			Pegote = 4,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_4
		},
		new ConversionPegotes
		{
			Pegote = 5,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_5
		},
		new ConversionPegotes
		{
			Pegote = 6,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_6
		},
		new ConversionPegotes
		{
			Pegote = 7,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_7
		},
		new ConversionPegotes
		{
			Pegote = 8,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_8
		},
		new ConversionPegotes
		{
			Pegote = 9,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_9
		},
		new ConversionPegotes
		{
			Pegote = 10,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_10
		},
		new ConversionPegotes
		{
			Pegote = 11,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_11
		},
		new ConversionPegotes
		{
			Pegote = 12,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_12
		},
		new ConversionPegotes
		{
			Pegote = 13,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_13
		},
		new ConversionPegotes
		{
			Pegote = 14,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_14
		},
		new ConversionPegotes
		{
			Pegote = 15,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_15
		},
		new ConversionPegotes
		{
			Pegote = 16,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_16
		},
		new ConversionPegotes
		{
			Pegote = 17,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_17
		},
		new ConversionPegotes
		{
			Pegote = 18,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_18
		},
		new ConversionPegotes
		{
			Pegote = 19,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_19
		},
		new ConversionPegotes
		{
			Pegote = 20,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.NUMERO_20
		},
		new ConversionPegotes
		{
			Pegote = 21,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.ADMIRACION
		},
		new ConversionPegotes
		{
			Pegote = 22,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.EXPINTERROG
		},
		new ConversionPegotes
		{
			Pegote = 23,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.SORPRESA
		},
		new ConversionPegotes
		{
			Pegote = 24,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.ATOLONDRAO
		},
		new ConversionPegotes
		{
			Pegote = 25,
			Animacion = CGestorAnimacionSprites.TTipoAnimacion.DURMIENDO
		}
	};

	/// <summary>
	/// Indexes by the sticker value itself. Values outside 0 to 25, including negative ones, throw
	/// IndexOutOfRangeException.
	/// </summary>
	public static CGestorAnimacionSprites.TTipoAnimacion PEGOTES_GetTipoAnimacionPorPegote(int _TipoPegoteAnimador)
	{
		return TablaConversionPegotes[_TipoPegoteAnimador].Animacion;
	}

	/// <summary>
	/// Because each entry stores its own index, this returns its argument for 0 to 25 and throws
	/// for larger values.
	/// </summary>
	public static int PEGOTES_GetTipoPegotePorNumero(uint _uNumero)
	{
		return TablaConversionPegotes[_uNumero].Pegote;
	}
}
