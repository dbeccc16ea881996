namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Response whose payload is a single validity flag, alongside the inherited ResponseInfo.
    /// </summary>
    public class ValidateResponse : Response
    {
        public bool Valid { get; set; }
    }//end ValidateResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
