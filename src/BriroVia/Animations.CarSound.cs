/*
 * Each call moves the volume of a car's looping room effect one step: toward its position minus
 * 0.5 while the object's flag is set, otherwise down 0.01.
 */
using System;
using AudioPlayback;
using Nb4W4rDicAHvwKk6dq7;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia;

internal partial class Animations
{
	public static void ApplyCarBlend(ObjectView car)
	{
		AudioPlayer player = car.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(12740), true);
		player.Position = car.Object.Value(ResourceStrings.ReadResourceString(15384));
		player.Looping = true;
		float num = player.Volume;
		if (car.Object.Bool(ResourceStrings.ReadResourceString(12184)))
		{
			num = player.Position - 0.5f;
			// A rise is capped at 0.05 per call, so volume 0.3 with position 0.9 gives 0.35, but a
			// lower target is taken at once.
			if (num > player.Volume)
			{
				num = player.Volume + 0.05f;
			}
		}
		else
		{
			num -= 0.01f;
			player.Position = num + 0.5f;
		}
		// Clamped to the 0 to 1 range.
		num = Math.Min(num, 1f);
		num = Math.Max(num, 0f);
		player.Volume = num;
	}
}
