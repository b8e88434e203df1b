using MMO.Common.World;

namespace MMO.Client.Unity.World.Objects
{
    /// <summary>
    /// A scene object the game server knows by an int id (a base, a pickup) and its hp.
    /// </summary>
    public class SceneObjectWrapper : ISceneObject
    {
        public int Id
        {
            get;
            private set;
        }
        public int Hp
        {
            get;
            set;
        }
        public int HpMax
        {
            get;
            set;
        }

        public SceneObjectWrapper(int iId)
        {
            Id = iId;
        }
    }
}
