public class TInfoPuertaCorrediza
{
		//Variables públicas 
		public bool bElectrificable;						//Indica si ésta puerta puede ser electrificada durante el juego
		public bool bElectrificada;							//Indica si la puerta está electrificda
	
		public bool EsElectrificable() { return this.bElectrificable; }
		public bool EstaElectrificada() { return this.bElectrificada; }

		//Función que guarda o carga los datos del objeto (en función del parámetro TRW)
		public int Serialise(ISavRW _pRW) 
		{
				//RW stuff...
				this.bElectrificable 	= _pRW.savType( this.bElectrificable );
				// Both fields go through savType in a fixed order, so loading must read them in
				// the same sequence they were written.
				this.bElectrificada		= _pRW.savType(this.bElectrificada);

				// Always returns 0.
				return 0;
		}
}
