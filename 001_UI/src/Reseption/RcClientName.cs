namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// The screens reach Reseption.RcClient under this name too.
    /// </summary>
    public class RcClient : global::Reseption.RcClient
    {
    }
}
