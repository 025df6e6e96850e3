/*
 * Three quality levels, ordered by value from Low to High.
 */
namespace Craft_World.WorldEngine
{
	public enum PhoneQualitySettings
	{
		Low,
		Medium,
		High
	}
}
