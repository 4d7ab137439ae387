/*
 * System sound identifiers with explicit values 0 to 10; None is 0.
 */
namespace sound
{
	public enum SysSoundKey
	{
		None = 0,
		Btnclick=1,
		Openbackpack=2,
		MineElement=3,
		ReourceUiElement=4,
		SliderValueChange=5,
		PhysicalButton=6,
		DigitalConfirm=7,
		DigitalDecline=8,
		InputChange=9,
		InputSubmit=10
	}
}
