/// <summary>
/// Shared game enums for blocks, networking, settings, teams and weapons; several are stored or
/// sent as integers elsewhere, so their numeric values matter.
/// </summary>
public enum Biome {Hills, Desert, Jungle, Snow, City};

public enum BlockFace {North, South, West, East, Top, Bottom};

public enum BlockType {
	/// <summary>
	/// Air is 0 and marks an empty inventory slot or button.
	/// </summary>
	Air,
	Grass,
	Dirt,
	Stone,
	Ore,
	GrassTop,
	Wood,
	Leaves,
	WoodTop,
	Plank,
	Stick,
	WoodenPick,
	StonePick,
	Blaster,
	IronOre,
	DiamondOre,
	Bench,
	BenchTop,
	Furnace,
	Coal,
	IronBar,
	StoneSword,
	IronSword,
	DiamondSword,
	IronPick,
	DiamondPick,
	WoodenAxe,
	StoneAxe,
	IronAxe,
	DiamondAxe,
	Sand,
	SandSide,
	DirtSide,
	StoneSide,
	Cactus,
	Mushroom,
	MushroomStem,
	Glass,
	MetalWall,
	Vines,
	JungleGrass,
	StoneShovel,
	IronShovel,
	RedBricks,
	GreyBricks,
	SandBricks,
	Concrete,
	Road,
	RoadLineVertical,
	RoadLineHorizontal,
	Pavement,
	BlueBricks,
	GreenBricks,
	BrownBricks,
	Snow,
	Girder,
	GirderVertical,
	RedCarpet,
	BlueCarpet,
	GreenCarpet,
	LeavesSnow
};

public enum CraftingMode {Craft, Furnace};

public enum GameType {FFA, TDM, CTF};

/// <summary>
/// Saved to PlayerPrefs "Quality" as the int, so -1 to 1.
/// </summary>
public enum GraphicsQuality {Low = -1, Medium = 0, High = 1};

public enum MasterPacketID {RegisterServer, GetServers};

public enum NoiseType {Perlin, Billow, RiggedMultifractal, Voronoi, Mix};

/// <summary>
/// Values are explicit and skip some numbers, such as 4 and 6.
/// </summary>
public enum PacketID {
	None = 0,
	Welcome = 1,
	LevelInit = 2,
	ChunkData = 3,
	SetBlock = 5,
	SpawnPlayer = 7,
	UpdatePos = 8,
	DespawnPlayer = 12,
	Message = 13,
	DisconnectPlayer = 14,
	Hello = 15,
	AllChanges = 16,
	SpawnPlayers = 17,
	SetTeam = 18,
	DamagePlayer = 19,
	SetHealth = 20,
	Shoot = 22,
	Death = 23,
	Respawn = 24,
	RegenHealth = 26,
	SetWeapon = 27,
	ChangeTeam = 28
};

public enum Sensitivity {VLow = -2, Low = -1, Medium = 0, High = 1, VHigh = 2};

public enum Store {Google, Amazon, IOS};

/// <summary>
/// Sent as an int when changing team, so Red is 1 and Blue is 2.
/// </summary>
public enum Team {Unset, Red, Blue};

public enum TreeType {Normal, Cactus, Jungle};

public enum Weapon {
	/// <summary>
	/// None is skipped by the weapon list; the IDs jump from 3 to 5.
	/// </summary>
	None = -1,
	AK47 = 0,
	Shotgun = 1,
	SniperRifle = 2,
	Rifle = 3,
	M16 = 5
};
