/*
 * Holds the data of a hiding-spot seat: how many fit and how many are in, two restriction flags,
 * and a list of creatures with how long each has been visible. Serialise writes and reads these
 * fields in a fixed order, including the list.
 */
namespace Petardas
{
    public class TInfoAsientoEscondite
    {
        /// <summary>
        /// Capacity returned by GetMaxNumPlazas; ucuantoshay is the current count.
        /// </summary>
        public uint ucuantoscaben;
        public uint ucuantoshay;
        public bool bsolocanijos;
        public bool bhayqueagacharse;
        public CLinkedList<TItemHistorial> BichosVisibles = new CLinkedList<TItemHistorial>();

        public TInfoAsientoEscondite()
        {
        }

        public uint GetMaxNumPlazas()
        {
            return (ucuantoscaben);
        }

        public uint GetNumSitiosLibres()
        {
            // Unsigned difference, e.g. 4 places with 1 occupant gives 3 free.
            return (ucuantoscaben - ucuantoshay);
        }

        public bool EsParaCanijos()
        {
            return (bsolocanijos);
        }

        public bool HayQueAgacharse()
        {
            return (bhayqueagacharse);
        }

        public CLinkedList<TItemHistorial> GetBichosVisibles()
        {
            return (BichosVisibles);
        }

        /// <summary>
        /// The read order must match the write order, with the list last.
        /// </summary>
        public int Serialise(ISavRW _pRW)
        {
            ucuantoscaben = _pRW.savType(ucuantoscaben);
            ucuantoshay = _pRW.savType(ucuantoshay);
            bsolocanijos = _pRW.savType(bsolocanijos);
            bhayqueagacharse = _pRW.savType(bhayqueagacharse);
            _pRW.SavSerialiseList<TItemHistorial>(BichosVisibles);

            return (0);
        }

        /// <summary>
        /// List entry: the creature is saved as a pointer so a load relinks it, followed by its
        /// visible time.
        /// </summary>
        public class TItemHistorial : ISavRWSerialise
        {
            public CBicho pBicho;
            public uint uTiempoVisible;

            public TItemHistorial()
            {
            }

            public int Serialise(ISavRW _pRW)
            {
                pBicho = _pRW.savPtr(pBicho);
                uTiempoVisible = _pRW.savType(uTiempoVisible);

                return (0);
            }
        }
    }
}
