/// <summary>
/// Simple save and load manager in which Load and Save only log a "not supported" banner and return
/// RET_OK, without using the file name they are given. Init and End only switch the m_bOk flag,
/// since BorraVars and LiberaVars are empty. No shown method fills TCabecera or TInfoBicho.
/// </summary>
public class CGestorGrabaCargaSencillo
{ 
   public class TInfoBicho
   {
      public char len ;
      public CToken	Token = new CToken();
   } ;

   public class TCabecera
   {
      public string	 szNombreMision ;
      public string	 szNombreDirectorio ;
       
      public TCabecera()
      {
         szNombreMision = "";
         szNombreDirectorio = "";
      }
   };

   private bool m_bOk; 
   private TCabecera m_Cabecera = new TCabecera();

   public CGestorGrabaCargaSencillo()
   {
      m_bOk = false;
   }

   /// <summary>
   /// Calls End first, so Init can be repeated. iRes is never changed, so this returns RET_OK.
   /// </summary>
   public int Init()
   {
      int iRes = Base.RET_OK;

      End();
      BorraVars();

      if( iRes == Base.RET_OK )
      {
         m_bOk = true;
      }
      else
      {
         LiberaVars();
      }

      if( !IsOk() )
      {
         return 1;
      }
      return Base.RET_OK;
   }

   public void End()
   {
      if( m_bOk )
      {
         LiberaVars(); 
         m_bOk = false;
      }
   }

   public int Load( string pszFichero )
   {
      int iRes = Base.RET_OK;

      Logging.Output("******************************************************************");
      Logging.Output("NOT SUPPORTED! CGestorGrabaCargaSencillo is not supported!");
      Logging.Output("******************************************************************");

      return iRes;
   }


   public int Save( string pszFichero)
   {
      int iRes = Base.RET_OK;

      Logging.Output("******************************************************************");
      Logging.Output("NOT SUPPORTED! CGestorGrabaCargaSencillo is not supported!");
      Logging.Output("******************************************************************");
 
      return iRes;
   }

   public bool IsOk()
   {
      return m_bOk;
   }

   void BorraVars()
   {
   }

   void LiberaVars()
   {

   }

};
