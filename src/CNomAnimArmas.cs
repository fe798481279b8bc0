/// <summary>
/// Maps an integer weapon id (an IdArma.Val cast to int) to three kinds of data held in parallel
/// static arrays of 22 entries: animation sequences for each posture, a minimum shot time, and a
/// text name with a global string key. Each animation and timing getter first checks the id with
/// ArmaValida, which accepts 1 to 21, and then indexes one table. The name and string-key accessors
/// index without that check, so slot 0 is reachable only through them. GetIdArmaPorNombre works the
/// other way, scanning the name table to recover an id. Because every table is indexed by the same
/// id, row order must stay aligned across all of them.
/// </summary>
public class CNomAnimArmas {

    /// <summary>
    /// One row of an animation table, holding three sequence ids stored as uint. Each getter
    /// returns the instance held in its table, not a copy, and the fields are public and writable.
    /// A caller that assigns to a returned row therefore changes what every later lookup for that
    /// id and posture sees.
    /// </summary>
    public class TInfoAnimArma {

        /// <summary>
        /// Set from the constructor's first argument. It holds NUM_INVALIDO_SECUENCIALOG in row 0
        /// and in rows 13, 14 and 21 of every table. A non-null row therefore does not mean this
        /// slot is playable.
        /// </summary>
        public uint uAnimDesenfundar;

        /// <summary>
        /// Set from the second argument. It is the only slot filled in rows 13, 14 and 21 of every
        /// table. It is invalid only where the whole row is: row 0 in every table, and rows 11, 12
        /// and 19 in every table except ms_aAnimsDePie.
        /// </summary>
        public uint uAnimDisparar;

        /// <summary>
        /// Set from the third argument. In every row of every table it is invalid exactly where
        /// uAnimDesenfundar is invalid, so the two slots are filled or empty together.
        /// </summary>
        public uint uAnimEnfundar;

        /// <summary>
        /// The arguments are positional: anim1, anim2 and anim3 fill uAnimDesenfundar,
        /// uAnimDisparar and uAnimEnfundar in that order. Swapping two arguments in a table row
        /// swaps the phases without any compile-time error, because all three parameters have the
        /// same Sequence type.
        /// </summary>
        public TInfoAnimArma(Sequence anim1, Sequence anim2, Sequence anim3) {
            // The cast keeps the numeric value of the Sequence member, and the row no longer
            // carries the enum type. A check against the invalid marker therefore compares with
            // (uint)Sequence.NUM_INVALIDO_SECUENCIALOG rather than with the enum member itself.
            this.uAnimDesenfundar = (uint)anim1;
            this.uAnimDisparar = (uint)anim2;
            this.uAnimEnfundar = (uint)anim3;
        }
    }

    /// <summary>
    /// Per-weapon scalar data. It is private, and GetTiempoMinimoDisparoPorId is the only reader
    /// shown.
    /// </summary>
    private class TInfoArmas {

        /// <summary>
        /// Returned unchanged by GetTiempoMinimoDisparoPorId. Row 0 is built with the default
        /// constructor, so its value is 0, but that row is never read because ArmaValida rejects id
        /// 0. Rows 1 and 17 store -1, the same number the getter returns for a rejected id, so the
        /// returned value alone cannot separate those rows from an invalid id.
        /// </summary>
        public int iMinTiempoDisp;
    }

    /// <summary>
    /// Standing table. It also backs both Buscando lookups, which return rows from here. Row 11 is
    /// the only row in any table that uses the BUCEANDO harpoon sequences. Rows 11, 12 and 19 are
    /// filled here, while every other table leaves them invalid. Rows 13, 14 and 21 fill only the
    /// middle slot, with SEC_LANZA_GRANADA.
    /// </summary>
    private static TInfoAnimArma[] ms_aAnimsDePie = new TInfoAnimArma[22] {
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_Z,         Sequence.SEC_DISPARAR_Z,         Sequence.SEC_ENFUNDAR_Z        ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLA,   Sequence.SEC_DISPARAR_PISTOLA,   Sequence.SEC_ENFUNDAR_PISTOLA  ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLAS,  Sequence.SEC_DISPARAR_PISTOLAS,  Sequence.SEC_ENFUNDAR_PISTOLAS ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLA,   Sequence.SEC_DISPARAR_PISTOLA,   Sequence.SEC_ENFUNDAR_PISTOLA  ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,     Sequence.SEC_ENFUNDAR_FUSIL    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLA,   Sequence.SEC_DISPARAR_PISTOLA,   Sequence.SEC_ENFUNDAR_PISTOLA  ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,     Sequence.SEC_ENFUNDAR_FUSIL    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,     Sequence.SEC_ENFUNDAR_FUSIL    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,     Sequence.SEC_ENFUNDAR_FUSIL    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,   Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.SEC_BUCEANDO_DESENFUNDAR_ARPON, Sequence.SEC_BUCEANDO_DISPARAR_ARPON, Sequence.SEC_BUCEANDO_ENFUNDAR_ARPON),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_ARPON,     Sequence.SEC_DISPARAR_ARPON,     Sequence.SEC_ENFUNDAR_ARPON    ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,      Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,      Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLA,   Sequence.SEC_DISPARAR_PISTOLA,   Sequence.SEC_ENFUNDAR_PISTOLA  ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,     Sequence.SEC_ENFUNDAR_FUSIL    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_Z,         Sequence.SEC_DISPARAR_Z,         Sequence.SEC_ENFUNDAR_Z        ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,     Sequence.SEC_ENFUNDAR_FUSIL    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_ARPON,     Sequence.SEC_DISPARAR_ARPON,     Sequence.SEC_ENFUNDAR_ARPON    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,   Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,      Sequence.NUM_INVALIDO_SECUENCIALOG)
        };

    /// <summary>
    /// Read by GetInfoAnimAposAltoPorId. Rows 2, 5 to 9, 15, 16 and 18 use APO_ALT sequences in all
    /// three slots. Rows 1 and 17 take their first and last slots from APO_ALT and use the standing
    /// SEC_DISPARAR_Z as the middle slot. Rows 3, 4, 10 and 20 reuse the standing sequences
    /// unchanged.
    /// </summary>
    private static TInfoAnimArma[] ms_aAnimsApostAlto = new TInfoAnimArma[22] {
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_APO_ALT_APUNTAR_Z,     Sequence.SEC_DISPARAR_Z,             Sequence.SEC_APO_ALT_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_APO_ALT_APUNTAR_PISTOLA, Sequence.SEC_APO_ALT_DISPARAR_PISTOLA, Sequence.SEC_APO_ALT_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLAS,  Sequence.SEC_DISPARAR_PISTOLAS,      Sequence.SEC_ENFUNDAR_PISTOLAS ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLA,   Sequence.SEC_DISPARAR_PISTOLA,       Sequence.SEC_ENFUNDAR_PISTOLA  ),
            new TInfoAnimArma(Sequence.SEC_APO_ALT_APUNTAR_FUSIL,   Sequence.SEC_APO_ALT_DISPARAR_FUSIL,   Sequence.SEC_APO_ALT_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_APO_ALT_APUNTAR_PISTOLA, Sequence.SEC_APO_ALT_DISPARAR_PISTOLA, Sequence.SEC_APO_ALT_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_APO_ALT_APUNTAR_FUSIL,   Sequence.SEC_APO_ALT_DISPARAR_FUSIL,   Sequence.SEC_APO_ALT_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_APO_ALT_APUNTAR_FUSIL,   Sequence.SEC_APO_ALT_DISPARAR_FUSIL,   Sequence.SEC_APO_ALT_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_APO_ALT_APUNTAR_FUSIL,   Sequence.SEC_APO_ALT_DISPARAR_FUSIL,   Sequence.SEC_APO_ALT_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,       Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_APO_ALT_APUNTAR_PISTOLA, Sequence.SEC_APO_ALT_DISPARAR_PISTOLA, Sequence.SEC_APO_ALT_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_APO_ALT_APUNTAR_FUSIL,   Sequence.SEC_APO_ALT_DISPARAR_FUSIL,   Sequence.SEC_APO_ALT_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_APO_ALT_APUNTAR_Z,       Sequence.SEC_DISPARAR_Z,               Sequence.SEC_APO_ALT_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_APO_ALT_APUNTAR_FUSIL,   Sequence.SEC_APO_ALT_DISPARAR_FUSIL,   Sequence.SEC_APO_ALT_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,       Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG)
        };

    /// <summary>
    /// Read by GetInfoAnimArrodilladoPorId. Rows 3, 4 and 5 fall back to standing sequences, while
    /// the other filled rows use ARROD sequences. Row 10 uses ARROD bazooka sequences in all three
    /// slots. Row 20 uses ARROD for its first and last slots but the standing SEC_DISPARAR_BAZOOKA
    /// as its middle slot, so editing one of these two rows does not change the other.
    /// </summary>
    private static TInfoAnimArma[] ms_aAnimsArrodillado = new TInfoAnimArma[22] {
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_ARROD_APUNTAR_Z,     Sequence.SEC_ARROD_DISPARAR_Z,     Sequence.SEC_ARROD_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_ARROD_APUNTAR_PISTOLA, Sequence.SEC_ARROD_DISPARAR_PISTOLA, Sequence.SEC_ARROD_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLAS,  Sequence.SEC_DISPARAR_PISTOLAS,      Sequence.SEC_ENFUNDAR_PISTOLAS   ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLA,   Sequence.SEC_DISPARAR_PISTOLA,       Sequence.SEC_ENFUNDAR_PISTOLA    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,         Sequence.SEC_ENFUNDAR_FUSIL      ),
            new TInfoAnimArma(Sequence.SEC_ARROD_APUNTAR_PISTOLA, Sequence.SEC_ARROD_DISPARAR_PISTOLA, Sequence.SEC_ARROD_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_ARROD_APUNTAR_FUSIL,   Sequence.SEC_ARROD_DISPARAR_FUSIL,   Sequence.SEC_ARROD_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_ARROD_APUNTAR_FUSIL,   Sequence.SEC_ARROD_DISPARAR_FUSIL,   Sequence.SEC_ARROD_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_ARROD_APUNTAR_FUSIL,   Sequence.SEC_ARROD_DISPARAR_FUSIL,   Sequence.SEC_ARROD_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_ARROD_DESENFUNDAR_BAZOOKA, Sequence.SEC_ARROD_DISPARAR_BAZOOKA, Sequence.SEC_ARROD_ENFUNDAR_BAZOOKA),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_ARROD_APUNTAR_PISTOLA, Sequence.SEC_ARROD_DISPARAR_PISTOLA, Sequence.SEC_ARROD_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_ARROD_APUNTAR_FUSIL,   Sequence.SEC_ARROD_DISPARAR_FUSIL,   Sequence.SEC_ARROD_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_ARROD_APUNTAR_Z,       Sequence.SEC_ARROD_DISPARAR_Z,       Sequence.SEC_ARROD_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_ARROD_APUNTAR_FUSIL,   Sequence.SEC_ARROD_DISPARAR_FUSIL,   Sequence.SEC_ARROD_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_ARROD_DESENFUNDAR_BAZOOKA, Sequence.SEC_DISPARAR_BAZOOKA, Sequence.SEC_ARROD_ENFUNDAR_BAZOOKA),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG)
        };

    /// <summary>
    /// Read by GetInfoAnimTumbadoPorId. It is the only table whose grenade rows (13, 14 and 21) use
    /// SEC_LANZA_GRANADA_EN_TIERRA, and whose bazooka rows (10 and 20) use the EN_TIERRA set. Row 4
    /// pairs a TUMBADO first slot with standing middle and last slots. Rows 3 and 5 are standing in
    /// all three slots.
    /// </summary>
    private static TInfoAnimArma[] ms_aAnimsTumbado = new TInfoAnimArma[22] {
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_TUMBADO_APUNTAR_Z,     Sequence.SEC_TUMBADO_DISPARAR_Z,     Sequence.SEC_TUMBADO_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_TUMBADO_APUNTAR_PISTOLA, Sequence.SEC_TUMBADO_DISPARAR_PISTOLA, Sequence.SEC_TUMBADO_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLAS,  Sequence.SEC_DISPARAR_PISTOLAS,      Sequence.SEC_ENFUNDAR_PISTOLAS   ),
            new TInfoAnimArma(Sequence.SEC_TUMBADO_APUNTAR_PISTOLA, Sequence.SEC_DISPARAR_PISTOLA,       Sequence.SEC_ENFUNDAR_PISTOLA    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,         Sequence.SEC_ENFUNDAR_FUSIL      ),
            new TInfoAnimArma(Sequence.SEC_TUMBADO_APUNTAR_PISTOLA, Sequence.SEC_TUMBADO_DISPARAR_PISTOLA, Sequence.SEC_TUMBADO_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_TUMBADO_APUNTAR_FUSIL,   Sequence.SEC_TUMBADO_DISPARAR_FUSIL,   Sequence.SEC_TUMBADO_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_TUMBADO_APUNTAR_FUSIL,   Sequence.SEC_TUMBADO_DISPARAR_FUSIL,   Sequence.SEC_TUMBADO_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_TUMBADO_APUNTAR_FUSIL,   Sequence.SEC_TUMBADO_DISPARAR_FUSIL,   Sequence.SEC_TUMBADO_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA_EN_TIERRA, Sequence.SEC_DISPARAR_BAZOOKA_EN_TIERRA, Sequence.SEC_ENFUNDAR_BAZOOKA_EN_TIERRA),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA_EN_TIERRA, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA_EN_TIERRA, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_TUMBADO_APUNTAR_PISTOLA, Sequence.SEC_TUMBADO_DISPARAR_PISTOLA, Sequence.SEC_TUMBADO_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_TUMBADO_APUNTAR_FUSIL,   Sequence.SEC_TUMBADO_DISPARAR_FUSIL,   Sequence.SEC_TUMBADO_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_TUMBADO_APUNTAR_Z,       Sequence.SEC_TUMBADO_DISPARAR_Z,       Sequence.SEC_TUMBADO_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_TUMBADO_APUNTAR_FUSIL,   Sequence.SEC_TUMBADO_DISPARAR_FUSIL,   Sequence.SEC_TUMBADO_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA_EN_TIERRA, Sequence.SEC_DISPARAR_BAZOOKA_EN_TIERRA, Sequence.SEC_ENFUNDAR_BAZOOKA_EN_TIERRA),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA_EN_TIERRA, Sequence.NUM_INVALIDO_SECUENCIALOG)
        };

    /// <summary>
    /// Read by GetInfoAnimVentanaAbajoPorId. Bazooka rows 10 and 20 use the VENTANA sequences,
    /// which appear only here and in ms_aAnimsDummyVentanaAbajo. Rows 3 to 5 reuse standing
    /// sequences, and the remaining filled rows use the VA set.
    /// </summary>
    private static TInfoAnimArma[] ms_aAnimsVentanaAbajo = new TInfoAnimArma[22] {
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_Z,       Sequence.SEC_VA_DISPARAR_Z,       Sequence.SEC_VA_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_PISTOLA, Sequence.SEC_VA_DISPARAR_PISTOLA, Sequence.SEC_VA_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLAS,  Sequence.SEC_DISPARAR_PISTOLAS,      Sequence.SEC_ENFUNDAR_PISTOLAS   ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLA,   Sequence.SEC_DISPARAR_PISTOLA,       Sequence.SEC_ENFUNDAR_PISTOLA    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,         Sequence.SEC_ENFUNDAR_FUSIL      ),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_PISTOLA, Sequence.SEC_VA_DISPARAR_PISTOLA, Sequence.SEC_VA_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_FUSIL,   Sequence.SEC_VA_DISPARAR_FUSIL,   Sequence.SEC_VA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_FUSIL,   Sequence.SEC_VA_DISPARAR_FUSIL,   Sequence.SEC_VA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_FUSIL,   Sequence.SEC_VA_DISPARAR_FUSIL,   Sequence.SEC_VA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VENTANA_DESENFUNDAR_BAZOOKA, Sequence.SEC_VENTANA_DISPARAR_BAZOOKA, Sequence.SEC_VENTANA_ENFUNDAR_BAZOOKA),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_PISTOLA, Sequence.SEC_VA_DISPARAR_PISTOLA, Sequence.SEC_VA_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_FUSIL,   Sequence.SEC_VA_DISPARAR_FUSIL,   Sequence.SEC_VA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_Z,       Sequence.SEC_VA_DISPARAR_Z,       Sequence.SEC_VA_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_FUSIL,   Sequence.SEC_VA_DISPARAR_FUSIL,   Sequence.SEC_VA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VENTANA_DESENFUNDAR_BAZOOKA, Sequence.SEC_VENTANA_DISPARAR_BAZOOKA, Sequence.SEC_VENTANA_ENFUNDAR_BAZOOKA),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG)
        };

    /// <summary>
    /// Read by GetInfoAnimVentanaLateralPorId. Rows 3 to 5, 10 and 20 use standing sequences, and
    /// the other filled rows use the VL set. Rows 4 and 5 are standing here but VL in
    /// ms_aAnimsDummyVentanaLateral. They are the only rows where a table and its Dummy counterpart
    /// differ.
    /// </summary>
    private static TInfoAnimArma[] ms_aAnimsVentanaLateral = new TInfoAnimArma[22] {
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_Z,       Sequence.SEC_VL_DISPARAR_Z,       Sequence.SEC_VL_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_PISTOLA, Sequence.SEC_VL_DISPARAR_PISTOLA, Sequence.SEC_VL_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLAS,  Sequence.SEC_DISPARAR_PISTOLAS,      Sequence.SEC_ENFUNDAR_PISTOLAS   ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLA,   Sequence.SEC_DISPARAR_PISTOLA,       Sequence.SEC_ENFUNDAR_PISTOLA    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,         Sequence.SEC_ENFUNDAR_FUSIL      ),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_PISTOLA, Sequence.SEC_VL_DISPARAR_PISTOLA, Sequence.SEC_VL_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_FUSIL,   Sequence.SEC_VL_DISPARAR_FUSIL,   Sequence.SEC_VL_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_FUSIL,   Sequence.SEC_VL_DISPARAR_FUSIL,   Sequence.SEC_VL_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_FUSIL,   Sequence.SEC_VL_DISPARAR_FUSIL,   Sequence.SEC_VL_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,       Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_PISTOLA, Sequence.SEC_VL_DISPARAR_PISTOLA, Sequence.SEC_VL_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_FUSIL,   Sequence.SEC_VL_DISPARAR_FUSIL,   Sequence.SEC_VL_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_Z,       Sequence.SEC_VL_DISPARAR_Z,       Sequence.SEC_VL_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_FUSIL,   Sequence.SEC_VL_DISPARAR_FUSIL,   Sequence.SEC_VL_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,       Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG)
        };

    /// <summary>
    /// Read by GetInfoAnimVigilandoVentanaPorId, whose name differs in form from this array's. It
    /// has the same layout as the other window tables, using the VV set, with standing sequences in
    /// rows 3 to 5, 10 and 20.
    /// </summary>
    private static TInfoAnimArma[] ms_aAnimsVigilarVentana = new TInfoAnimArma[22] {
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_Z,       Sequence.SEC_VV_DISPARAR_Z,       Sequence.SEC_VV_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_PISTOLA, Sequence.SEC_VV_DISPARAR_PISTOLA, Sequence.SEC_VV_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLAS,  Sequence.SEC_DISPARAR_PISTOLAS,      Sequence.SEC_ENFUNDAR_PISTOLAS   ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLA,   Sequence.SEC_DISPARAR_PISTOLA,       Sequence.SEC_ENFUNDAR_PISTOLA    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,         Sequence.SEC_ENFUNDAR_FUSIL      ),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_PISTOLA, Sequence.SEC_VV_DISPARAR_PISTOLA, Sequence.SEC_VV_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_FUSIL,   Sequence.SEC_VV_DISPARAR_FUSIL,   Sequence.SEC_VV_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_FUSIL,   Sequence.SEC_VV_DISPARAR_FUSIL,   Sequence.SEC_VV_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_FUSIL,   Sequence.SEC_VV_DISPARAR_FUSIL,   Sequence.SEC_VV_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,       Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_PISTOLA, Sequence.SEC_VV_DISPARAR_PISTOLA, Sequence.SEC_VV_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_FUSIL,   Sequence.SEC_VV_DISPARAR_FUSIL,   Sequence.SEC_VV_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_Z,       Sequence.SEC_VV_DISPARAR_Z,       Sequence.SEC_VV_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_FUSIL,   Sequence.SEC_VV_DISPARAR_FUSIL,   Sequence.SEC_VV_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,       Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG)
        };

    /// <summary>
    /// Read by GetInfoAnimParapetadoAbajoPorId, and it has no Dummy counterpart. It uses the PA
    /// set, with standing sequences in rows 3 to 5, 10 and 20. Rows 11, 12 and 19 are invalid, as
    /// in the other non-standing tables.
    /// </summary>
    private static TInfoAnimArma[] ms_aAnimsParapetadoAbajo = new TInfoAnimArma[22] {
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_PA_APUNTAR_Z,       Sequence.SEC_PA_DISPARAR_Z,       Sequence.SEC_PA_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_PA_APUNTAR_PISTOLA, Sequence.SEC_PA_DISPARAR_PISTOLA, Sequence.SEC_PA_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLAS,  Sequence.SEC_DISPARAR_PISTOLAS,      Sequence.SEC_ENFUNDAR_PISTOLAS   ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLA,   Sequence.SEC_DISPARAR_PISTOLA,       Sequence.SEC_ENFUNDAR_PISTOLA    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,         Sequence.SEC_ENFUNDAR_FUSIL      ),
            new TInfoAnimArma(Sequence.SEC_PA_APUNTAR_PISTOLA, Sequence.SEC_PA_DISPARAR_PISTOLA, Sequence.SEC_PA_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_PA_APUNTAR_FUSIL,   Sequence.SEC_PA_DISPARAR_FUSIL,   Sequence.SEC_PA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_PA_APUNTAR_FUSIL,   Sequence.SEC_PA_DISPARAR_FUSIL,   Sequence.SEC_PA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_PA_APUNTAR_FUSIL,   Sequence.SEC_PA_DISPARAR_FUSIL,   Sequence.SEC_PA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,       Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_PA_APUNTAR_PISTOLA, Sequence.SEC_PA_DISPARAR_PISTOLA, Sequence.SEC_PA_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_PA_APUNTAR_FUSIL,   Sequence.SEC_PA_DISPARAR_FUSIL,   Sequence.SEC_PA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_PA_APUNTAR_Z,   Sequence.SEC_PA_DISPARAR_Z,   Sequence.SEC_PA_ENFUNDAR_Z),
            new TInfoAnimArma(Sequence.SEC_PA_APUNTAR_FUSIL,   Sequence.SEC_PA_DISPARAR_FUSIL,   Sequence.SEC_PA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,       Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG)
        };

    /// <summary>
    /// Matches ms_aAnimsVentanaAbajo row for row. It is still a separate array of separate
    /// instances, so a change made through one lookup is not seen through the other.
    /// </summary>
    private static TInfoAnimArma[] ms_aAnimsDummyVentanaAbajo = new TInfoAnimArma[22] {
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_Z,       Sequence.SEC_VA_DISPARAR_Z,       Sequence.SEC_VA_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_PISTOLA, Sequence.SEC_VA_DISPARAR_PISTOLA, Sequence.SEC_VA_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLAS,  Sequence.SEC_DISPARAR_PISTOLAS,      Sequence.SEC_ENFUNDAR_PISTOLAS   ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLA,   Sequence.SEC_DISPARAR_PISTOLA,       Sequence.SEC_ENFUNDAR_PISTOLA    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,         Sequence.SEC_ENFUNDAR_FUSIL      ),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_PISTOLA, Sequence.SEC_VA_DISPARAR_PISTOLA, Sequence.SEC_VA_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_FUSIL,   Sequence.SEC_VA_DISPARAR_FUSIL,   Sequence.SEC_VA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_FUSIL,   Sequence.SEC_VA_DISPARAR_FUSIL,   Sequence.SEC_VA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_FUSIL,   Sequence.SEC_VA_DISPARAR_FUSIL,   Sequence.SEC_VA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VENTANA_DESENFUNDAR_BAZOOKA, Sequence.SEC_VENTANA_DISPARAR_BAZOOKA, Sequence.SEC_VENTANA_ENFUNDAR_BAZOOKA),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_PISTOLA, Sequence.SEC_VA_DISPARAR_PISTOLA, Sequence.SEC_VA_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_FUSIL,   Sequence.SEC_VA_DISPARAR_FUSIL,   Sequence.SEC_VA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_Z,   Sequence.SEC_VA_DISPARAR_Z,   Sequence.SEC_VA_ENFUNDAR_Z),
            new TInfoAnimArma(Sequence.SEC_VA_APUNTAR_FUSIL,   Sequence.SEC_VA_DISPARAR_FUSIL,   Sequence.SEC_VA_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VENTANA_DESENFUNDAR_BAZOOKA, Sequence.SEC_VENTANA_DISPARAR_BAZOOKA, Sequence.SEC_VENTANA_ENFUNDAR_BAZOOKA),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG)
        };

    /// <summary>
    /// Differs from ms_aAnimsVentanaLateral only at rows 4 and 5, which hold VL_APUNTAR,
    /// VL_DISPARAR and VL_ENFUNDAR sequences for PISTOLA and FUSIL instead of the standing ones.
    /// Every other row is identical.
    /// </summary>
    private static TInfoAnimArma[] ms_aAnimsDummyVentanaLateral = new TInfoAnimArma[22] {
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_Z,       Sequence.SEC_VL_DISPARAR_Z,       Sequence.SEC_VL_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_PISTOLA, Sequence.SEC_VL_DISPARAR_PISTOLA, Sequence.SEC_VL_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLAS,  Sequence.SEC_DISPARAR_PISTOLAS,      Sequence.SEC_ENFUNDAR_PISTOLAS   ),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_PISTOLA, Sequence.SEC_VL_DISPARAR_PISTOLA, Sequence.SEC_VL_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_FUSIL,   Sequence.SEC_VL_DISPARAR_FUSIL,   Sequence.SEC_VL_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_PISTOLA, Sequence.SEC_VL_DISPARAR_PISTOLA, Sequence.SEC_VL_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_FUSIL,   Sequence.SEC_VL_DISPARAR_FUSIL,   Sequence.SEC_VL_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_FUSIL,   Sequence.SEC_VL_DISPARAR_FUSIL,   Sequence.SEC_VL_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_FUSIL,   Sequence.SEC_VL_DISPARAR_FUSIL,   Sequence.SEC_VL_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,       Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_PISTOLA, Sequence.SEC_VL_DISPARAR_PISTOLA, Sequence.SEC_VL_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_FUSIL,   Sequence.SEC_VL_DISPARAR_FUSIL,   Sequence.SEC_VL_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_Z,   Sequence.SEC_VL_DISPARAR_Z,   Sequence.SEC_VL_ENFUNDAR_Z),
            new TInfoAnimArma(Sequence.SEC_VL_APUNTAR_FUSIL,   Sequence.SEC_VL_DISPARAR_FUSIL,   Sequence.SEC_VL_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,       Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG)
        };

    /// <summary>
    /// Matches ms_aAnimsVigilarVentana row for row, as separate instances. Editing one table leaves
    /// the other unchanged.
    /// </summary>
    private static TInfoAnimArma[] ms_aAnimsDummyVigilarVentana = new TInfoAnimArma[22] {
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_Z,       Sequence.SEC_VV_DISPARAR_Z,       Sequence.SEC_VV_ENFUNDAR_Z   ),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_PISTOLA, Sequence.SEC_VV_DISPARAR_PISTOLA, Sequence.SEC_VV_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLAS,  Sequence.SEC_DISPARAR_PISTOLAS,      Sequence.SEC_ENFUNDAR_PISTOLAS   ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_PISTOLA,   Sequence.SEC_DISPARAR_PISTOLA,       Sequence.SEC_ENFUNDAR_PISTOLA    ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_FUSIL,     Sequence.SEC_DISPARAR_FUSIL,         Sequence.SEC_ENFUNDAR_FUSIL      ),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_PISTOLA, Sequence.SEC_VV_DISPARAR_PISTOLA, Sequence.SEC_VV_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_FUSIL,   Sequence.SEC_VV_DISPARAR_FUSIL,   Sequence.SEC_VV_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_FUSIL,   Sequence.SEC_VV_DISPARAR_FUSIL,   Sequence.SEC_VV_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_FUSIL,   Sequence.SEC_VV_DISPARAR_FUSIL,   Sequence.SEC_VV_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,       Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_PISTOLA, Sequence.SEC_VV_DISPARAR_PISTOLA, Sequence.SEC_VV_ENFUNDAR_PISTOLA),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_FUSIL,   Sequence.SEC_VV_DISPARAR_FUSIL,   Sequence.SEC_VV_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_Z,   Sequence.SEC_VV_DISPARAR_Z,   Sequence.SEC_VV_ENFUNDAR_Z),
            new TInfoAnimArma(Sequence.SEC_VV_APUNTAR_FUSIL,   Sequence.SEC_VV_DISPARAR_FUSIL,   Sequence.SEC_VV_ENFUNDAR_FUSIL  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.NUM_INVALIDO_SECUENCIALOG,   Sequence.NUM_INVALIDO_SECUENCIALOG),
            new TInfoAnimArma(Sequence.SEC_DESENFUNDAR_BAZOOKA,   Sequence.SEC_DISPARAR_BAZOOKA,       Sequence.SEC_ENFUNDAR_BAZOOKA  ),
            new TInfoAnimArma(Sequence.NUM_INVALIDO_SECUENCIALOG, Sequence.SEC_LANZA_GRANADA,           Sequence.NUM_INVALIDO_SECUENCIALOG)
        };

    /// <summary>
    /// The trailing comments name the IdArma.Val member for each row, which gives the order that
    /// all the 22-entry tables share. Rows 2, 3, 4 and 6 hold 15, row 15 holds 5, rows 1 and 17
    /// hold -1, and the rest hold 20.
    /// </summary>
    private static TInfoArmas[] ms_aInfoArmas = new TInfoArmas[22] {
            new TInfoArmas(), // ARMA_NULO
            new TInfoArmas() {
                iMinTiempoDisp = -1
            }, // ARMA_ALEMAN_Z
            new TInfoArmas() {
                iMinTiempoDisp = 15
            }, // ARMA_ALEMAN_PISTOLA
            new TInfoArmas() {
                iMinTiempoDisp = 15
            }, // ARMA_COMANDO_PISTOLAS
            new TInfoArmas() {
                iMinTiempoDisp = 15
            }, // ARMA_ALIADO_PISTOLA
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_ALIADO_FUSIL
            new TInfoArmas() {
                iMinTiempoDisp = 15
            }, // ARMA_ALIADOSCRIPT_PISTOLA
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_ALEMAN_FUSIL
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_ALEMAN_RIFLEF
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_ALIADOSCRIPT_FUSIL
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_ALIADO_BAZOOKA
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_ALEMAN_ARPON
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_ALIADO_ARPON
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_ALEMAN_GRANADA_GRANADERO
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_ALIADO_GRANADA_GRANADERO
            new TInfoArmas() {
                iMinTiempoDisp = 5
            }, // ARMA_CHUSMA_PISTOLA
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_CHUSMA_FUSIL
            new TInfoArmas() {
                iMinTiempoDisp = -1
            }, // ARMA_CHUSMA_METRALLETA
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_CHUSMA_RIFLEFRANCO
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_CHUSMA_ARPON
            new TInfoArmas() {
                iMinTiempoDisp = 20
            }, // ARMA_CHUSMA_BAZOOKA
            new TInfoArmas() {
                iMinTiempoDisp = 20
            } // ARMA_CHUSMA_GRANADA_GRANADERO
        };

    /// <summary>
    /// The index is the weapon id. GetNombreArmaPorId and GetNombreArma read it by index,
    /// GetIdArmaPorNombre scans it to find an index, and GetCantArmas reports its length. Entry 8
    /// keeps the ARMA_ prefix that every other entry omits, so a name lookup for id 8 must pass
    /// that exact spelling.
    /// </summary>
    private static readonly string[] ms_pszNombreArmas = new string[22] {
            "", // ARMA_NULO
            "ALEMAN_Z", // ARMA_ALEMAN_Z
            "ALEMAN_PISTOLA", // ARMA_ALEMAN_PISTOLA
            "COMANDO_PISTOLAS", // ARMA_COMANDO_PISTOLAS
            "ALIADO_PISTOLA", // ARMA_ALIADO_PISTOLA
            "ALIADO_FUSIL", // ARMA_ALIADO_FUSIL
            "ALIADOSCRIPT_PISTOLA", // ARMA_ALIADOSCRIPT_PISTOLA
            "ALEMAN_FUSIL", // ARMA_ALEMAN_FUSIL
            "ARMA_ALEMAN_RIFLEF", // ARMA_ALEMAN_RIFLEF
            "ALIADOSCRIPT_FUSIL", // ARMA_ALIADOSCRIPT_FUSIL
            "ALIADO_BAZOOKA", // ARMA_ALIADO_BAZOOKA
            "ALEMAN_ARPON", // ARMA_ALEMAN_ARPON
            "ALIADO_ARPON", // ARMA_ALIADO_ARPON
            "ALEMAN_GRANADA_GRANADERO", // ARMA_ALEMAN_GRANADA_GRANADERO
            "ALIADO_GRANADA_GRANADERO", // ARMA_ALIADO_GRANADA_GRANADERO
            "CHUSMA_PISTOLA", // ARMA_CHUSMA_PISTOLA
            "CHUSMA_FUSIL", // ARMA_CHUSMA_FUSIL
            "CHUSMA_METRALLETA", // ARMA_CHUSMA_METRALLETA
            "CHUSMA_RIFLEFRANCO", // ARMA_CHUSMA_RIFLEFRANCO
            "CHUSMA_ARPON", // ARMA_CHUSMA_ARPON
            "CHUSMA_BAZOOKA", // ARMA_CHUSMA_BAZOOKA
            "CHUSMA_GRANADA_GRANADERO" // ARMA_CHUSMA_GRANADA_GRANADERO
        };

    /// <summary>
    /// Each entry is built by Base.STR2FLI from four characters. GetStrGlobalArmaPorId passes it as
    /// the key to the global string manager. Several ids share a key: rows 2, 4, 6 and 15 share
    /// one, and rows 1 and 17 share another. Those ids therefore pass identical keys to FindString.
    /// </summary>
    private static readonly uint[] ms_auFliStrGlobal = new uint[22] {
            Base.STR2FLI('A', 'N', 'U', 'L'),
            Base.STR2FLI('A', 'R', 'M', 'Z'),
            Base.STR2FLI('A', 'P', 'I', 'S'),
            Base.STR2FLI('A', '2', 'P', 'I'),
            Base.STR2FLI('A', 'P', 'I', 'S'),
            Base.STR2FLI('A', 'F', 'U', 'S'),
            Base.STR2FLI('A', 'P', 'I', 'S'),
            Base.STR2FLI('A', 'F', 'U', 'S'),
            Base.STR2FLI('A', 'R', 'I', 'F'),
            Base.STR2FLI('A', 'F', 'U', 'S'),
            Base.STR2FLI('A', 'B', 'A', 'Z'),
            Base.STR2FLI('A', 'A', 'R', 'P'),
            Base.STR2FLI('A', 'A', 'R', 'P'),
            Base.STR2FLI('A', 'G', 'R', 'A'),
            Base.STR2FLI('A', 'G', 'R', 'A'),
            Base.STR2FLI('A', 'P', 'I', 'S'),
            Base.STR2FLI('A', 'F', 'U', 'S'),
            Base.STR2FLI('A', 'R', 'M', 'Z'),
            Base.STR2FLI('A', 'R', 'I', 'F'),
            Base.STR2FLI('A', 'A', 'R', 'P'),
            Base.STR2FLI('A', 'B', 'A', 'Z'),
            Base.STR2FLI('A', 'G', 'R', 'A')
        };

    /// <summary>
    /// Accepts 1 through 21. Id 0, anything from 22 up, and any negative value after the int cast
    /// are rejected. The upper bound is the literal 22 rather than a table length, so adding a
    /// weapon means growing every table and changing this literal together. For example,
    /// (IdArma.Val)21 passes and reaches the last row, while (IdArma.Val)22 fails, which keeps the
    /// getters inside the arrays.
    /// </summary>
    public static bool ArmaValida(IdArma.Val aVal) {
        return (int)aVal > 0 && (int)aVal < 22;
    }

    /// <summary>
    /// Returns null for any id that ArmaValida rejects, including ARMA_NULO. Otherwise it returns
    /// the shared row from ms_aAnimsDePie, never a copy.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimDePiePorId(IdArma.Val IdArma) {
        return (!ArmaValida(IdArma)) ? null : ms_aAnimsDePie[(int)IdArma];
    }

    /// <summary>
    /// Follows the same null-or-shared-row pattern as the standing getter, reading
    /// ms_aAnimsApostAlto.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimAposAltoPorId(IdArma.Val IdArma) {
        return (!ArmaValida(IdArma)) ? null : ms_aAnimsApostAlto[(int)IdArma];
    }

    /// <summary>
    /// Returns null for a rejected id, otherwise the shared row from ms_aAnimsArrodillado.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimArrodilladoPorId(IdArma.Val IdArma) {
        return (!ArmaValida(IdArma)) ? null : ms_aAnimsArrodillado[(int)IdArma];
    }

    /// <summary>
    /// Returns null for a rejected id, otherwise the shared row from ms_aAnimsTumbado. That is
    /// where the EN_TIERRA grenade and bazooka sequences come from.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimTumbadoPorId(IdArma.Val IdArma) {
        return (!ArmaValida(IdArma)) ? null : ms_aAnimsTumbado[(int)IdArma];
    }

    /// <summary>
    /// Returns null for a rejected id, otherwise the shared row from ms_aAnimsVentanaAbajo.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimVentanaAbajoPorId(IdArma.Val IdArma) {
        return (!ArmaValida(IdArma)) ? null : ms_aAnimsVentanaAbajo[(int)IdArma];
    }

    /// <summary>
    /// Returns null for a rejected id, otherwise the shared row from ms_aAnimsVentanaLateral, whose
    /// rows 4 and 5 are standing.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimVentanaLateralPorId(IdArma.Val IdArma) {
        return (!ArmaValida(IdArma)) ? null : ms_aAnimsVentanaLateral[(int)IdArma];
    }

    /// <summary>
    /// Returns null for a rejected id, otherwise the shared row from ms_aAnimsParapetadoAbajo.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimParapetadoAbajoPorId(IdArma.Val IdArma) {
        return (!ArmaValida(IdArma)) ? null : ms_aAnimsParapetadoAbajo[(int)IdArma];
    }

    /// <summary>
    /// Returns null for a rejected id, otherwise the shared row from ms_aAnimsVigilarVentana.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimVigilandoVentanaPorId(IdArma.Val IdArma) {
        return (!ArmaValida(IdArma)) ? null : ms_aAnimsVigilarVentana[(int)IdArma];
    }

    /// <summary>
    /// Has no table of its own and delegates to GetInfoAnimDePiePorId. It therefore returns
    /// standing rows, including the BUCEANDO harpoon row for id 11, and null for rejected ids.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimBuscandoEnVentanaPorId(IdArma.Val IdArma) {
        return GetInfoAnimDePiePorId(IdArma);
    }

    /// <summary>
    /// Returns null for a rejected id, otherwise the shared row from ms_aAnimsDummyVentanaAbajo.
    /// Its contents currently match the non-Dummy window-below lookup.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimDummyVentanaAbajoPorId(IdArma.Val IdArma) {
        return (!ArmaValida(IdArma)) ? null : ms_aAnimsDummyVentanaAbajo[(int)IdArma];
    }

    /// <summary>
    /// Returns null for a rejected id, otherwise the shared row from ms_aAnimsDummyVentanaLateral.
    /// For ids 4 and 5 this gives VL sequences where the non-Dummy lookup gives standing ones.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimDummyVentanaLateralPorId(IdArma.Val IdArma) {
        return (!ArmaValida(IdArma)) ? null : ms_aAnimsDummyVentanaLateral[(int)IdArma];
    }

    /// <summary>
    /// Returns null for a rejected id, otherwise the shared row from ms_aAnimsDummyVigilarVentana.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimDummyVigilandoVentanaPorId(IdArma.Val IdArma) {
        return (!ArmaValida(IdArma)) ? null : ms_aAnimsDummyVigilarVentana[(int)IdArma];
    }

    /// <summary>
    /// Delegates through GetInfoAnimBuscandoEnVentanaPorId, so it also ends at ms_aAnimsDePie.
    /// There is no separate Dummy standing table.
    /// </summary>
    public static TInfoAnimArma GetInfoAnimDummyBuscandoEnVentanaPorId(IdArma.Val IdArma) {
        return GetInfoAnimBuscandoEnVentanaPorId(IdArma);
    }

    /// <summary>
    /// Returns -1 unless ArmaValida accepts the id, and then returns the stored value unchanged.
    /// For example, id 15 yields 5, id 2 yields 15 and id 5 yields 20. Id 0 yields -1 from the
    /// default. Ids 1 and 17 also yield -1, from their rows.
    /// </summary>
    public static int GetTiempoMinimoDisparoPorId(IdArma.Val IdArma) {
        // Starting at -1 means row 0's stored 0 is never returned, since id 0 skips the table
        // read.
        int result = -1;
        if (CNomAnimArmas.ArmaValida(IdArma)) {
            result = ms_aInfoArmas[(int)IdArma].iMinTiempoDisp;
        }
        return result;
    }

    /// <summary>
    /// Returns the length of the name table, 22, which counts slot 0. Valid ids therefore run from
    /// 1 to this value minus one, which agrees with ArmaValida only while this length and the
    /// literal 22 there stay equal.
    /// </summary>
    public static int GetCantArmas() {
        return ms_pszNombreArmas.Length;
    }

    /// <summary>
    /// Has no range check. Id 0 returns slot 0's entry, and an id outside 0 to 21 throws
    /// IndexOutOfRangeException instead of returning a fallback.
    /// </summary>
    public static string GetNombreArmaPorId(IdArma.Val Id) {
        return ms_pszNombreArmas[(int)Id];
    }

    /// <summary>
    /// Index-based form of GetNombreArmaPorId, also unchecked. A loop from 0 to GetCantArmas() - 1
    /// therefore includes slot 0 alongside the 21 valid ids.
    /// </summary>
    public static string GetNombreArma(int i) {
        return ms_pszNombreArmas[i];
    }

    /// <summary>
    /// Scans ms_pszNombreArmas linearly, comparing each entry with Base.stricmp, and takes the
    /// first index whose comparison returns 0. It casts that index back to IdArma.Val. If nothing
    /// matches, the result stays ARMA_NULO, which ArmaValida rejects, so the other getters then
    /// return null or -1.
    /// </summary>
    public static IdArma.Val GetIdArmaPorNombre(string pszNombreArma) {
        IdArma.Val result = IdArma.Val.ARMA_NULO;
        // Setting bEncontrado ends the loop at the first match. Each current name appears once, so
        // the first match is the only one.
        bool bEncontrado = false;
        for (int i = 0; i < ms_pszNombreArmas.Length && !bEncontrado; i++) {
            // For example, a name that Base.stricmp finds equal to CHUSMA_FUSIL matches at i = 16,
            // and the method returns (IdArma.Val)16.
            if (Base.stricmp(pszNombreArma, ms_pszNombreArmas[i]) == 0) {
                result = (IdArma.Val)i;
                bEncontrado = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Indexes ms_auFliStrGlobal without a range check, so an id outside 0 to 21 throws
    /// IndexOutOfRangeException. ARMA_NULO is accepted and passes slot 0's key. The result is
    /// whatever Globals.g_pGestorStrGlobal.FindString returns for that key with false as its second
    /// argument.
    /// </summary>
    public static string GetStrGlobalArmaPorId(IdArma.Val iIdArma) {
        return Globals.g_pGestorStrGlobal.FindString(ms_auFliStrGlobal[(int)iIdArma], false);
    }
}
