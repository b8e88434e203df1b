/*
 * Enumerations of interaction effects and bullet kinds, numbered explicitly from 1.
 */
using Sql2Cs;

namespace MMO.DbProxy.StaticData {
	public enum EInteractorTypes {
		APPLY_DAMAGE = 1,
		SHIELD = 2,
		SPEED = 3,
		ADD_HP = 4,
		REVIVE_OBJ = 5,
		DAMAGE_MULT = 6
	}

	public enum EBulletType {
		SIMPLE = 1,
		MINE = 2
	}

}
