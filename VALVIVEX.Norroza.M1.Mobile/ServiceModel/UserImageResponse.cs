namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Response whose payload is the raw image bytes, alongside the inherited ResponseInfo.
    /// </summary>
    public class UserImageResponse : Response
    {
        public byte[] Image { get; set; }
    }//end UserImageResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
