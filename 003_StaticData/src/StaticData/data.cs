/*
 * Builds an in-memory table of game configuration records keyed by numeric id, with one dictionary
 * per record kind. Init fills nine of the tables with fixed literal values. Records point to one
 * another only through id fields: a weapon's bullet_id, a bullet's bullet_type_id and
 * interactor_id, and a server's server_type_id. A caller resolves a chain such as weapon to bullet
 * to interactor by looking up each id in the matching dictionary. Init must run once on a fresh
 * instance before any lookup returns a record.
 */
using System.Collections.Generic;

namespace StaticData
{
	/// <summary>
	/// Every table is a public mutable field, so any code holding the instance can read, add or
	/// replace entries after Init.
	/// </summary>
	public class Data
	{
		/// <summary>
		/// Each field initializer creates its table, so before Init runs the fields are empty
		/// dictionaries rather than null, and a lookup fails on a missing key instead of a null
		/// reference.
		/// </summary>
		public Dictionary<long, account> account = new Dictionary<long, account>();
		public Dictionary<long, bullet> bullet = new Dictionary<long, bullet>();
		public Dictionary<long, bullet_type> bullet_type = new Dictionary<long, bullet_type>();
		public Dictionary<long, interactor> interactor = new Dictionary<long, interactor>();
		/// <summary>
		/// Init adds no entries to this table, nor to account or storage.
		/// </summary>
		public Dictionary<long, item> item = new Dictionary<long, item>();
		public Dictionary<long, levelup> levelup = new Dictionary<long, levelup>();
		public Dictionary<long, server> server = new Dictionary<long, server>();
		public Dictionary<long, server_type> server_type = new Dictionary<long, server_type>();
		public Dictionary<long, storage> storage = new Dictionary<long, storage>();
		/// <summary>
		/// Keys are record ids. In Init each key passed to Add equals the id set inside that
		/// record, so for every entry added there the dictionary key and the record's own id agree.
		/// </summary>
		public Dictionary<long, vehicle> vehicle = new Dictionary<long, vehicle>();
		public Dictionary<long, weapon> weapon = new Dictionary<long, weapon>();
		public Dictionary<long, weapon_type> weapon_type = new Dictionary<long, weapon_type>();

		/// <summary>
		/// Dictionary.Add throws ArgumentException when the key is already present. A second call
		/// on the same instance therefore fails on the first bullet entry (key 1) before changing
		/// anything. The order of tables inside this method does not matter, because records store
		/// only the ids of other records and nothing is resolved while loading.
		/// </summary>
		public void Init()
		{
			// Weapon 1 fires this bullet. Bullets 1, 2, 3, 4 and 10 all have bullet_type_id 1 and
			// interactor_id 1, so only speed, explosion_radius, power and life_time set them
			// apart.
			bullet.Add(1, new bullet() {
				id = 1,
				name = "base",
				bullet_type_id = 1,
				speed = 55f,
				explosion_radius = 5f,
				power = 20,
				life_time = 1f,
				interactor_id = 1,
			});
			bullet.Add(2, new bullet() {
				id = 2,
				name = "speed_gun",
				bullet_type_id = 1,
				speed = 70f,
				explosion_radius = 5f,
				power = 20,
				life_time = 1f,
				interactor_id = 1,
			});
			// Weapons 3 and 5 both fire this bullet, so changing its speed, power or its 0.6
			// life_time changes both weapons at once.
			bullet.Add(3, new bullet() {
				id = 3,
				name = "shootgun",
				bullet_type_id = 1,
				speed = 40f,
				explosion_radius = 5f,
				power = 20,
				life_time = 0.6f,
				interactor_id = 1,
			});
			// This is the fastest bullet at speed 140. Its power of 70 is 3.5 times the 20 of
			// bullet 1.
			bullet.Add(4, new bullet() {
				id = 4,
				name = "sniper",
				bullet_type_id = 1,
				speed = 140f,
				explosion_radius = 6f,
				power = 70,
				life_time = 1f,
				interactor_id = 1,
			});
			// Bullets 5, 6, 7, 9 and 11 share one pattern: speed 0, life_time 0, explosion_radius
			// -1 and an interactor_id other than 1. Only weapons with is_alt true fire them,
			// except bullet 6, which weapon 13 also uses with is_alt false.
			bullet.Add(5, new bullet() {
				id = 5,
				name = "alt_add_speed",
				bullet_type_id = 1,
				speed = 0f,
				explosion_radius = -1f,
				power = 5,
				life_time = 0f,
				interactor_id = 3,
			});
			bullet.Add(6, new bullet() {
				id = 6,
				name = "alt_add_hp",
				bullet_type_id = 1,
				speed = 0f,
				explosion_radius = -1f,
				power = 100,
				life_time = 0f,
				interactor_id = 4,
			});
			bullet.Add(7, new bullet() {
				id = 7,
				name = "alt_shield",
				bullet_type_id = 1,
				speed = 0f,
				explosion_radius = -1f,
				power = 0,
				life_time = 0f,
				interactor_id = 2,
			});
			// This is the only bullet with bullet_type_id 2. It pairs speed 0 with life_time 150
			// and radius 15, while every other bullet has a life_time of at most 5.
			bullet.Add(8, new bullet() {
				id = 8,
				name = "alt_mine",
				bullet_type_id = 2,
				speed = 0f,
				explosion_radius = 15f,
				power = 80,
				life_time = 150f,
				interactor_id = 1,
			});
			bullet.Add(9, new bullet() {
				id = 9,
				name = "alt_revive_objects",
				bullet_type_id = 1,
				speed = 0f,
				explosion_radius = -1f,
				power = 50,
				life_time = 0f,
				interactor_id = 5,
			});
			// It has the lowest nonzero speed (18) and, after bullet 8, the longest life_time (5).
			bullet.Add(10, new bullet() {
				id = 10,
				name = "slow_speed_gun",
				bullet_type_id = 1,
				speed = 18f,
				explosion_radius = 5f,
				power = 15,
				life_time = 5f,
				interactor_id = 1,
			});
			// Its power of 100 ties with bullet 6 for the largest power value in the table.
			bullet.Add(11, new bullet() {
				id = 11,
				name = "alt_add_damage_mult",
				bullet_type_id = 1,
				speed = 0f,
				explosion_radius = -1f,
				power = 100,
				life_time = 0f,
				interactor_id = 6,
			});
			// Key 2 is added before key 1. Dictionary does not promise any enumeration order, so
			// code reading this table should look entries up by key rather than rely on their
			// position.
			bullet_type.Add(2, new bullet_type() {
				id = 2,
				name = "mine",
			});
			bullet_type.Add(1, new bullet_type() {
				id = 1,
				name = "simple",
			});
			// Interactor ids 1 to 6 are exactly the interactor_id values the bullets use, each at
			// least once. max_time is 0 for ids 1, 4 and 5, 10 for id 2, and 15 for ids 3 and 6.
			interactor.Add(1, new interactor() {
				id = 1,
				name = "apply_damage",
				max_time = 0f,
			});
			interactor.Add(2, new interactor() {
				id = 2,
				name = "shield",
				max_time = 10f,
			});
			interactor.Add(3, new interactor() {
				id = 3,
				name = "speed",
				max_time = 15f,
			});
			interactor.Add(4, new interactor() {
				id = 4,
				name = "add_hp",
				max_time = 0f,
			});
			interactor.Add(5, new interactor() {
				id = 5,
				name = "revive_objects",
				max_time = 0f,
			});
			interactor.Add(6, new interactor() {
				id = 6,
				name = "damage_mult",
				max_time = 15f,
			});
			// Level ids run from 1 to 10, and each name is its id written as a string. xp starts
			// at 0 for level 1 and rises strictly with id. The gap between neighbours widens at
			// every step, from 150 (level 1 to 2) to 13250 (level 9 to 10, that is 25000 - 11750).
			levelup.Add(1, new levelup() {
				id = 1,
				name = "1",
				xp = 0,
			});
			levelup.Add(2, new levelup() {
				id = 2,
				name = "2",
				xp = 150,
			});
			levelup.Add(3, new levelup() {
				id = 3,
				name = "3",
				xp = 320,
			});
			levelup.Add(4, new levelup() {
				id = 4,
				name = "4",
				xp = 550,
			});
			levelup.Add(5, new levelup() {
				id = 5,
				name = "5",
				xp = 1000,
			});
			levelup.Add(6, new levelup() {
				id = 6,
				name = "6",
				xp = 1700,
			});
			levelup.Add(7, new levelup() {
				id = 7,
				name = "7",
				xp = 4000,
			});
			levelup.Add(8, new levelup() {
				id = 8,
				name = "8",
				xp = 7300,
			});
			levelup.Add(9, new levelup() {
				id = 9,
				name = "9",
				xp = 11750,
			});
			levelup.Add(10, new levelup() {
				id = 10,
				name = "10",
				xp = 25000,
			});
			// Both servers carry the same ip value. They differ in port, server_type_id and
			// max_connections, which is 100000 for type 1 and 10 for type 2.
			server.Add(1, new server() {
				id = 1,
				server_type_id = 1,
				ip = "10.10.11.101",
				port = 4531,
				region = "ru",
				max_connections = 100000,
			});
			server.Add(2, new server() {
				id = 2,
				server_type_id = 2,
				ip = "10.10.11.101",
				port = 5040,
				region = "ru",
				max_connections = 10,
			});
			// As in bullet_type, key 2 is added before key 1. The server_type_id values 1 and 2
			// used above both resolve here.
			server_type.Add(2, new server_type() {
				id = 2,
				name = "game",
			});
			server_type.Add(1, new server_type() {
				id = 1,
				name = "reseption",
			});
			// Vehicle keys run without gaps from 2 to 47, so there are 46 vehicles and key 1 is
			// absent. Every vehicle has price 0, and show_in_game and can_random_buy hold only 0
			// or 1. This is the only entry with an empty store_id.
			vehicle.Add(2, new vehicle() {
				id = 2,
				name = "default",
				prefab = "default",
				store_id = "",
				price = 0,
				show_in_game = 1,
				can_random_buy = 0,
			});
			vehicle.Add(3, new vehicle() {
				id = 3,
				name = "Churchill",
				prefab = "Churchill",
				store_id = "tank.churchill",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			// show_in_game is 0 only for ids 4, 6, 8 and 24, and all four still have
			// can_random_buy 1.
			vehicle.Add(4, new vehicle() {
				id = 4,
				name = "Abrams",
				prefab = "Abrams",
				store_id = "tank.abrams",
				price = 0,
				show_in_game = 0,
				can_random_buy = 1,
			});
			vehicle.Add(5, new vehicle() {
				id = 5,
				name = "FancyCaramel",
				prefab = "FancyCaramel",
				store_id = "tank.fancycaramel",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			// Here prefab differs from name in letter case. Every other vehicle's prefab equals
			// its name, so code matching prefab by exact string would treat this pair as
			// different.
			vehicle.Add(6, new vehicle() {
				id = 6,
				name = "Nightmare",
				prefab = "nightmare",
				store_id = "tank.nightmare",
				price = 0,
				show_in_game = 0,
				can_random_buy = 1,
			});
			vehicle.Add(7, new vehicle() {
				id = 7,
				name = "Abrams 2",
				prefab = "Abrams 2",
				store_id = "tank.abrams2",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(8, new vehicle() {
				id = 8,
				name = "NightmareHeavy",
				prefab = "NightmareHeavy",
				store_id = "tank.nightmareheavy",
				price = 0,
				show_in_game = 0,
				can_random_buy = 1,
			});
			vehicle.Add(9, new vehicle() {
				id = 9,
				name = "Toster",
				prefab = "Toster",
				store_id = "tank.toster",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(10, new vehicle() {
				id = 10,
				name = "T-34",
				prefab = "T-34",
				store_id = "tank.t34",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(11, new vehicle() {
				id = 11,
				name = "Chaos",
				prefab = "Chaos",
				store_id = "tank.chaos",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(12, new vehicle() {
				id = 12,
				name = "Guss",
				prefab = "Guss",
				store_id = "tank.guss",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(13, new vehicle() {
				id = 13,
				name = "Chaos2",
				prefab = "Chaos2",
				store_id = "tank.chaos2",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(14, new vehicle() {
				id = 14,
				name = "TinyPunisher",
				prefab = "TinyPunisher",
				store_id = "tank.tinypunisher",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(15, new vehicle() {
				id = 15,
				name = "Baneblade",
				prefab = "Baneblade",
				store_id = "tank.baneblade",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(16, new vehicle() {
				id = 16,
				name = "Colorado beetle",
				prefab = "Colorado beetle",
				store_id = "tank.coloradobeetle",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(17, new vehicle() {
				id = 17,
				name = "BTR-3",
				prefab = "BTR-3",
				store_id = "tank.btr3",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(18, new vehicle() {
				id = 18,
				name = "Sharpshooter",
				prefab = "Sharpshooter",
				store_id = "tank.sharpshooter",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(19, new vehicle() {
				id = 19,
				name = "Komatsu",
				prefab = "Komatsu",
				store_id = "tank.komatsu",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(20, new vehicle() {
				id = 20,
				name = "Tractor",
				prefab = "Tractor",
				store_id = "tank.tractor",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(21, new vehicle() {
				id = 21,
				name = "Air",
				prefab = "Air",
				store_id = "tank.air",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(22, new vehicle() {
				id = 22,
				name = "Spider",
				prefab = "Spider",
				store_id = "tank.spider",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(23, new vehicle() {
				id = 23,
				name = "Chaos3",
				prefab = "Chaos3",
				store_id = "tank.chaos3",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(24, new vehicle() {
				id = 24,
				name = "SheepTrack",
				prefab = "SheepTrack",
				store_id = "tank.sheeptrack",
				price = 0,
				show_in_game = 0,
				can_random_buy = 1,
			});
			vehicle.Add(25, new vehicle() {
				id = 25,
				name = "Yellow_track",
				prefab = "Yellow_track",
				store_id = "tank.yellowtrack",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(26, new vehicle() {
				id = 26,
				name = "Sheep",
				prefab = "Sheep",
				store_id = "tank.sheep",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(27, new vehicle() {
				id = 27,
				name = "Dragon",
				prefab = "Dragon",
				store_id = "tank.dragon",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(28, new vehicle() {
				id = 28,
				name = "Wasp-3s",
				prefab = "Wasp-3s",
				store_id = "tank.wasp3s",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(29, new vehicle() {
				id = 29,
				name = "Fialeta",
				prefab = "Fialeta",
				store_id = "tank.fialeta",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(30, new vehicle() {
				id = 30,
				name = "TankCar",
				prefab = "TankCar",
				store_id = "tank.tankcar",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(31, new vehicle() {
				id = 31,
				name = "large_truck",
				prefab = "large_truck",
				store_id = "tank.largetruck",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(32, new vehicle() {
				id = 32,
				name = "Bronevik",
				prefab = "Bronevik",
				store_id = "tank.bronevik",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(33, new vehicle() {
				id = 33,
				name = "stcraft",
				prefab = "stcraft",
				store_id = "tank.stcraft",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			// can_random_buy is 0 only for ids 2, 34, 37, 39, 40, 41, 42 and 47, and each of these
			// has show_in_game 1.
			vehicle.Add(34, new vehicle() {
				id = 34,
				name = "knight",
				prefab = "knight",
				store_id = "tank.knight",
				price = 0,
				show_in_game = 1,
				can_random_buy = 0,
			});
			vehicle.Add(35, new vehicle() {
				id = 35,
				name = "batmobile",
				prefab = "batmobile",
				store_id = "tank.batmobile",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(36, new vehicle() {
				id = 36,
				name = "solncepek",
				prefab = "solncepek",
				store_id = "tank.solncepek",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			// This store_id keeps the underscore from the name. For every other vehicle except 2,
			// store_id is "tank." followed by the name lower-cased with spaces, hyphens and
			// underscores removed; for example, "Yellow_track" becomes "tank.yellowtrack".
			vehicle.Add(37, new vehicle() {
				id = 37,
				name = "starcraft_2",
				prefab = "starcraft_2",
				store_id = "tank.starcraft_2",
				price = 0,
				show_in_game = 1,
				can_random_buy = 0,
			});
			vehicle.Add(38, new vehicle() {
				id = 38,
				name = "clownmobile",
				prefab = "clownmobile",
				store_id = "tank.clownmobile",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(39, new vehicle() {
				id = 39,
				name = "Kv2",
				prefab = "Kv2",
				store_id = "tank.kv2",
				price = 0,
				show_in_game = 1,
				can_random_buy = 0,
			});
			vehicle.Add(40, new vehicle() {
				id = 40,
				name = "Tigr",
				prefab = "Tigr",
				store_id = "tank.tigr",
				price = 0,
				show_in_game = 1,
				can_random_buy = 0,
			});
			vehicle.Add(41, new vehicle() {
				id = 41,
				name = "Girlmobile",
				prefab = "Girlmobile",
				store_id = "tank.girlmobile",
				price = 0,
				show_in_game = 1,
				can_random_buy = 0,
			});
			vehicle.Add(42, new vehicle() {
				id = 42,
				name = "Ship",
				prefab = "Ship",
				store_id = "tank.ship",
				price = 0,
				show_in_game = 1,
				can_random_buy = 0,
			});
			vehicle.Add(43, new vehicle() {
				id = 43,
				name = "Maus",
				prefab = "Maus",
				store_id = "tank.maus",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(44, new vehicle() {
				id = 44,
				name = "Air2",
				prefab = "Air2",
				store_id = "tank.air2",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(45, new vehicle() {
				id = 45,
				name = "T-90",
				prefab = "T-90",
				store_id = "tank.t90",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(46, new vehicle() {
				id = 46,
				name = "NewYear",
				prefab = "NewYear",
				store_id = "tank.newyear",
				price = 0,
				show_in_game = 1,
				can_random_buy = 1,
			});
			vehicle.Add(47, new vehicle() {
				id = 47,
				name = "Air3",
				prefab = "Air3",
				store_id = "tank.air3",
				price = 0,
				show_in_game = 1,
				can_random_buy = 0,
			});
			// Weapon 1 is the only weapon with bullets_count 0. Cooldown, bullets_per_attack,
			// bullets_count and scatter are set per weapon, while speed, power and life_time come
			// from the bullet reached through bullet_id. Every weapon uses weapon_type_id 1.
			weapon.Add(1, new weapon() {
				id = 1,
				name = "base",
				cooldown = 1f,
				bullets_per_attack = 1,
				bullets_count = 0,
				bullet_id = 1,
				weapon_type_id = 1,
				scatter = 0f,
				is_alt = false,
			});
			weapon.Add(2, new weapon() {
				id = 2,
				name = "speed_gun",
				cooldown = 0.2f,
				bullets_per_attack = 1,
				bullets_count = 30,
				bullet_id = 2,
				weapon_type_id = 1,
				scatter = 0f,
				is_alt = false,
			});
			weapon.Add(3, new weapon() {
				id = 3,
				name = "shootgun",
				cooldown = 1f,
				bullets_per_attack = 4,
				bullets_count = 80,
				bullet_id = 3,
				weapon_type_id = 1,
				scatter = 30f,
				is_alt = false,
			});
			weapon.Add(4, new weapon() {
				id = 4,
				name = "sniper",
				cooldown = 2f,
				bullets_per_attack = 1,
				bullets_count = 8,
				bullet_id = 4,
				weapon_type_id = 1,
				scatter = 0f,
				is_alt = false,
			});
			// It fires the same bullet as weapon 3, but with is_alt true, 8 bullets per attack
			// instead of 4, scatter 45 instead of 30 and cooldown 5 instead of 1. Only these two
			// weapons have nonzero scatter.
			weapon.Add(5, new weapon() {
				id = 5,
				name = "alt_shootgun",
				cooldown = 5f,
				bullets_per_attack = 8,
				bullets_count = 80,
				bullet_id = 3,
				weapon_type_id = 1,
				scatter = 45f,
				is_alt = true,
			});
			// The alt weapons 6, 7, 8, 9, 10 and 12 each fire one bullet per attack. Their
			// cooldowns range from 1 (weapon 10) to 20 (weapons 6 and 8).
			weapon.Add(6, new weapon() {
				id = 6,
				name = "alt_add_speed",
				cooldown = 20f,
				bullets_per_attack = 1,
				bullets_count = 3,
				bullet_id = 5,
				weapon_type_id = 1,
				scatter = 0f,
				is_alt = true,
			});
			weapon.Add(7, new weapon() {
				id = 7,
				name = "alt_add_hp",
				cooldown = 10f,
				bullets_per_attack = 1,
				bullets_count = 3,
				bullet_id = 6,
				weapon_type_id = 1,
				scatter = 0f,
				is_alt = true,
			});
			weapon.Add(8, new weapon() {
				id = 8,
				name = "alt_shield",
				cooldown = 20f,
				bullets_per_attack = 1,
				bullets_count = 1,
				bullet_id = 7,
				weapon_type_id = 1,
				scatter = 0f,
				is_alt = true,
			});
			weapon.Add(9, new weapon() {
				id = 9,
				name = "alt_mine",
				cooldown = 3f,
				bullets_per_attack = 1,
				bullets_count = 3,
				bullet_id = 8,
				weapon_type_id = 1,
				scatter = 0f,
				is_alt = true,
			});
			weapon.Add(10, new weapon() {
				id = 10,
				name = "alt_revive_objects",
				cooldown = 1f,
				bullets_per_attack = 1,
				bullets_count = 1,
				bullet_id = 9,
				weapon_type_id = 1,
				scatter = 0f,
				is_alt = true,
			});
			// At 0.1 it has the shortest nonzero cooldown, against 0.2 for weapon 2. Only weapon
			// 13 has cooldown 0.
			weapon.Add(11, new weapon() {
				id = 11,
				name = "slow_speed_gun",
				cooldown = 0.1f,
				bullets_per_attack = 1,
				bullets_count = 60,
				bullet_id = 10,
				weapon_type_id = 1,
				scatter = 0f,
				is_alt = false,
			});
			weapon.Add(12, new weapon() {
				id = 12,
				name = "alt_add_damage_mult",
				cooldown = 15f,
				bullets_per_attack = 1,
				bullets_count = 1,
				bullet_id = 11,
				weapon_type_id = 1,
				scatter = 0f,
				is_alt = true,
			});
			// It shares bullet 6 with weapon 7 but has is_alt false and cooldown 0, so it reaches
			// the same interactor 4 through a separate weapon entry.
			weapon.Add(13, new weapon() {
				id = 13,
				name = "au_add_hp",
				cooldown = 0f,
				bullets_per_attack = 1,
				bullets_count = 1,
				bullet_id = 6,
				weapon_type_id = 1,
				scatter = 0f,
				is_alt = false,
			});
			// This is the single weapon type, and every weapon above resolves to it through
			// weapon_type_id 1.
			weapon_type.Add(1, new weapon_type() {
				id = 1,
				name = "simple",
			});
		}
	}
}
