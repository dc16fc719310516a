namespace Weldeza.Classi_http
{
    // I nomi delle proprietà sono le chiavi del JSON di Genius Lab, come per LoginResponse.
    public class Cantiere
    {
        public int id { get; set; }
        public string name { get; set; }
    }

    public class Intervento
    {
        public int id { get; set; }
        public string name { get; set; }
        public Servizio services { get; set; }
    }

    public class Servizio
    {
        public int tipo { get; set; }
    }

    public class RispostaSSO
    {
        public string oauth_authority { get; set; }
        public string client_id { get; set; }
        public string scope { get; set; }
        public string response_type { get; set; }
        public string redirect_uri { get; set; }
    }
}
