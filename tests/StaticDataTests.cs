/*
 * Checks the tables StaticDb loads: each table's keys equal their records' ids, every weapon
 * points at an existing bullet and every bullet at an existing interactor, and level xp thresholds
 * rise strictly with id.
 */
using System.Linq;
using Xunit;

public class StaticDataTests
{
    [Fact]
    public void TablesAreKeyedByIdAndLinked()
    {
        var db = StaticDb.Instance;
        Assert.All(db.bullet, p => Assert.Equal(p.Key, p.Value.id.Value));
        Assert.All(db.bullet_type, p => Assert.Equal(p.Key, p.Value.id.Value));
        Assert.All(db.interactor, p => Assert.Equal(p.Key, p.Value.id.Value));
        Assert.All(db.levelup, p => Assert.Equal(p.Key, p.Value.id.Value));
        Assert.All(db.server, p => Assert.Equal(p.Key, p.Value.id.Value));
        Assert.All(db.server_type, p => Assert.Equal(p.Key, p.Value.id.Value));
        Assert.All(db.vehicle, p => Assert.Equal(p.Key, p.Value.id.Value));
        Assert.All(db.weapon, p => Assert.Equal(p.Key, p.Value.id.Value));
        Assert.All(db.weapon_type, p => Assert.Equal(p.Key, p.Value.id.Value));
        Assert.NotEmpty(db.vehicle);
        Assert.Equal(new long[] { 8 }, db.bullet.Where(p => p.Value.bullet_type_id.Value == 2).Select(p => p.Key));
        Assert.All(db.weapon.Values, w => Assert.True(db.bullet.ContainsKey(w.bullet_id.Value)));
        Assert.All(db.bullet.Values, b => Assert.True(db.interactor.ContainsKey(b.interactor_id.Value)));
        var xp = db.levelup.Values.OrderBy(l => l.id.Value).Select(l => l.xp.Value).ToList();
        // Zip pairs neighbours: thresholds 0, 100, 320 give (0, 100) and (100, 320), both rising,
        // while a repeated value would fail.
        Assert.True(xp.Zip(xp.Skip(1), (a, b) => a < b).All(x => x));
    }
}
