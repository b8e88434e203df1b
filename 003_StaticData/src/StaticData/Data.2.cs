/*
 * Declares plain row classes whose fields each wrap one column value in a Variant, plus StaticDb,
 * a process-wide accessor to a single StaticData.Data. The static constructor builds and
 * initializes that object once, before Instance is first read, so callers reach it only through
 * Instance.
 */
using Sql2Cs;

public class StaticDb {
	static StaticData.Data m_data;
	public static StaticData.Data Instance { 
		get {
			return m_data;
		}
	}

	/// <summary>
	/// The runtime runs this once for the type, before any static member is first used, so Init has
	/// finished before Instance returns the object.
	/// </summary>
	static StaticDb() {
		m_data = new StaticData.Data();
		m_data.Init();
	}

}

namespace StaticData {
/// <summary>
/// Has no fields, so its instances carry no data.
/// </summary>
public class account {
}

public class bullet {
	/// <summary>
	/// Every field starts null; assigning a raw value sets it, because the implicit conversion
	/// wraps that value in a new Variant.
	/// </summary>
	public Variant<int> id;
	public Variant<string> name;
	public Variant<int> bullet_type_id;
	public Variant<float> speed;
	public Variant<float> explosion_radius;
	public Variant<int> power;
	public Variant<float> life_time;
	public Variant<int> interactor_id;
}

public class bullet_type {
	public Variant<int> id;
	public Variant<string> name;
}

public class interactor {
	public Variant<int> id;
	public Variant<string> name;
	public Variant<float> max_time;
}

public class item {
	public Variant<int> id;
	public Variant<int> storage_id;
	public Variant<int> vehicle_id;
	public Variant<string> order;
	public Variant<string> transaction;
	public Variant<string> inapp;
}

public class levelup {
	public Variant<int> id;
	public Variant<string> name;
	public Variant<int> xp;
}

public class server {
	public Variant<int> id;
	public Variant<int> server_type_id;
	public Variant<string> ip;
	public Variant<int> port;
	public Variant<string> region;
	public Variant<int> max_connections;
}

public class server_type {
	public Variant<int> id;
	public Variant<string> name;
}

public class storage {
	public Variant<int> id;
}

public class vehicle {
	public Variant<int> id;
	public Variant<string> name;
	public Variant<string> prefab;
	public Variant<string> store_id;
	public Variant<int> price;
	public Variant<int> show_in_game;
	public Variant<int> can_random_buy;
}

public class weapon {
	public Variant<int> id;
	public Variant<string> name;
	public Variant<float> cooldown;
	public Variant<int> bullets_per_attack;
	public Variant<int> bullets_count;
	public Variant<int> bullet_id;
	public Variant<int> weapon_type_id;
	public Variant<float> scatter;
	public Variant<bool> is_alt;
}

public class weapon_type {
	public Variant<int> id;
	public Variant<string> name;
}


}
