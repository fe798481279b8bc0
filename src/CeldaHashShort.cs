/// <summary>
/// Growable array of Tipo values with a count and a capacity. A count of ushort.MaxValue marks an
/// object that was never initialised, and IsOk also requires an array whenever the capacity is
/// non-zero. Init() starts with capacity 4, Init(uTam) with uTam and no array when uTam is 0, and
/// Init(uTam, pPuntero) adopts the caller's array as already full. InsertaElem appends while room
/// remains; when full, it copies into an array 4 larger, so capacity 4 becomes 8 on the fifth
/// insert. End drops the array reference.
/// </summary>
public class CeldaHashShort<Tipo> where Tipo : new()
{
    public CeldaHashShort()
    {
        papElems = null;
        uNumElems = ushort.MaxValue;
        uMaxElems = 0;
    }

    public int Init()
    {
        uMaxElems = 4;
        uNumElems = 0;
        papElems = new Tipo[uMaxElems];
        if (!IsOk())
        {
            return 1;
        }
        return 0;
    }

    public int Init(uint uTam)
    {
        uMaxElems = uTam;
        uNumElems = 0;
        if (uTam > 0)
        {
            papElems = new Tipo[uTam];
        }
        else
        {
            papElems = null;
        }
        if (!IsOk())
        {
            return 1;
        }
        return 0;
    }

    public int Init(uint uTam, Tipo[] pPuntero)
    {
        uMaxElems = (ushort)uTam;
        uNumElems = (ushort)uTam;
        papElems = pPuntero;
        if (!IsOk())
        {
            return 1;
        }
        return 0;
    }

    public void End()
    {
        if (IsOk())
        {
            papElems = null;
        }
    }

    public bool IsOk()
    {
        return ((uMaxElems == 0) || (papElems != null)) && (uNumElems != ushort.MaxValue);
    }

    public uint GetNumElems()
    {
        return uNumElems;
    }

    public uint GetMaxElems()
    {
        return uMaxElems;
    }

    public Tipo[] GetElems()
    {
        return papElems;
    }

    public void InsertaElem(Tipo pElem)
    {
        if (uNumElems < uMaxElems)
        {
            papElems[uNumElems++] = pElem;
            return;
        }

        Tipo[] ppAux = new Tipo[uMaxElems + 4];
        for (uint i = 0; i < uMaxElems; i++)
        {
            ppAux[i] = papElems[i];
        }
        ppAux[uMaxElems] = pElem;
        papElems = ppAux;
        uMaxElems += 4;
        uNumElems++;
    }
    private Tipo[] papElems;
    private uint uNumElems;
    private uint uMaxElems;
};
