/*
 * Compile-time constants shared across the game: screen and tile sizes, room capacity, checkpoint,
 * ping and matching counts, channel number, two float values and build flags.
 */
using UnityEngine;

public class Globals
{
	public const int SCREEN_WIDTH 						= 1800;
	public const int SCREEN_HEIGHT 						= 1080;
	public const int MAX_ROOM_USER 						= 4;
	public const int TILE_WIDTH 						= 82;
	public const int TILE_HEIGHT 						= 30;
	public const int MAP_CHECKPOINT_MAX 				= 10;
	public const int PING_CHECK_COUNT 					= 5;
	public const int NETWORK_MATCHING_SEC 				= 5;
	public const int CHANNEL_NUMBER 					= 20;
	public const float NET_DELDU						= 0.1f;
	public const float SINGLE_DELDU						= 0.02f;

	public const bool  PUBLISHER_VERSION				= true;
	public const int CLIENT_VERSION 					= 14;
	public const bool CHECK_PERFORMANCE					= false;
}
