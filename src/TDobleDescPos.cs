public class TDobleDescPos
{
    // Descriptor de posición 1: estado después de que suceda el evento (estado final, o sea nuevo)
    public TDescriptorPosicion DP1 = new TDescriptorPosicion(); // Nuevo estado

    // Descriptor de posición 2: estado inicial (antiguo)
    public TDescriptorPosicion DP2 = new TDescriptorPosicion(); // Estado antiguo

    // FUNCIONES AUXILIARES

    public int Serialise(ISavRW _pRW)
    {
        // DP1 is always written before DP2; saved data depends on this order.
        DP1.Serialise(_pRW);
        DP2.Serialise(_pRW);

        return 0;
    }

    // Se utiliza para igualar los valores al valor de "NULL" (configuración no válida)
    public void Clear()
    {
        DP1.DP_NULL();
        DP2.DP_NULL();
    }

    // Copiamos los valores de otro descriptor a este objeto
    public void CopyFrom(TDobleDescPos aSrc)
    {
        // Copies field by field into the existing descriptors rather than sharing aSrc's
        // instances.
        DP1.CopyFrom(aSrc.DP1);
        DP2.CopyFrom(aSrc.DP2);
    }
};
