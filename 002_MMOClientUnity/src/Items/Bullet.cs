using MMO.Common;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// A flying bullet or a mine: its static row and the avatar that fired it.
    /// </summary>
    public class Bullet : Item
    {
        public StaticData.bullet DbRecord
        {
            get;
            private set;
        }
        public Item Caster
        {
            get;
            private set;
        }

        public Bullet(NetGame game, string strId, bool bMine, int iBulletId, Item caster)
            : base(game, strId, EItemType.Bullet, bMine)
        {
            DbRecord = StaticDb.Instance.bullet[iBulletId];
            Caster = caster;
        }
    }
}
