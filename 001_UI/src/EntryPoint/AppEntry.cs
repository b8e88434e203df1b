namespace EntryPoint
{
    /// <summary>
    /// Keeps one persistent entry object that creates the Game singleton and pumps the client and
    /// game updates on every physics step.
    /// </summary>
    public class AppEntry : UnityEngine.MonoBehaviour
    {
        static AppEntry s_appEntry = null;
        void Start()
        {
            // Any later copy deactivates and destroys itself, so only the first one drives
            // updates.
            if (s_appEntry != null)
            {
                gameObject.SetActive(false);
                Destroy(gameObject);
                return;
            }

            s_appEntry = this;

            Core.Game g = Core.Game.Instance;

            DontDestroyOnLoad(gameObject);
        }

        void FixedUpdate()
        {
            Reseption.RcClient.Instance.OnUpdate();
            Core.Game.Instance.OnUpdate();
        }

        void OnApplicationQuit()
        {
            Core.Game.Instance.OnApplicationQuit();
        }
    }
}
