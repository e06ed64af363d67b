namespace BriroVia
{
	internal partial class CustomDrags
	{
		// The one CustomDrags object, handed out by GetInstance (the drags themselves are static).
		internal static readonly CustomDrags Instance = new CustomDrags();
	}
}
