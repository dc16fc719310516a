namespace Weldeza
{
    // Il pulsante con cui l'utente ha chiuso LoginWindow.
    internal enum TipoLogin
    {
        Normale,
        SSO
    }
}
