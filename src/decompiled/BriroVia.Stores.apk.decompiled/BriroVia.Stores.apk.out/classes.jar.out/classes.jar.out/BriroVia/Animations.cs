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
		player.set_Position(car.Object.Value(ResourceStrings.ReadResourceString(15384)));
		player.set_Looping(true);
		float num = player.get_Volume();
		if (car.Object.Bool(ResourceStrings.ReadResourceString(12184)))
		{
			num = player.get_Position() - 0.5f;
			if (num > player.get_Volume())
			{
				num = player.get_Volume() + 0.05f;
			}
		}
		else
		{
			num -= 0.01f;
			player.set_Position(num + 0.5f);
		}
		num = Math.Min(num, 1f);
		num = Math.Max(num, 0f);
		player.set_Volume(num);
	}
}
