namespace CardReader
{
    /// <summary>
    /// A spot card and the route it belongs to, for finding a record's route among child routes.
    /// </summary>
    public class RouteSpotInfo
    {
        public string Route;
        public string CardID;
    }
}
