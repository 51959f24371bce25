using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : EngineTest
{
	static ListHandlerMaxAi MaxAiPicker(int startIndex, params int[] numbers)
	{
		new GameObject("Lobby").AddComponent<RoomMultiplayerMenu>();
		var go = new GameObject("MaxAi");
		go.SetActive(false);
		var picker = go.AddComponent<ListHandlerMaxAi>();
		picker.text = new GameObject("MaxAiText").AddComponent<Text>();
		picker.numbers = numbers;
		picker.startIndex = startIndex;
		go.SetActive(true);
		EngineLoop.Step();
		return picker;
	}

	[Fact]
	public void MaxAiPickerStopsAtTheEndsAndRoomFollows()
	{
		ListHandlerMaxAi picker = MaxAiPicker(-1, 2, 4, 8);
		Assert.Equal("2", picker.text.text);
		Assert.Equal(2, RoomMultiplayerMenu.instance.maxAi);
		picker.Previous();
		Assert.Equal(2, RoomMultiplayerMenu.instance.maxAi);
		picker.Next();
		picker.Next();
		picker.Next();
		Assert.Equal("8", picker.text.text);
		Assert.Equal(8, RoomMultiplayerMenu.instance.maxAi);
		picker.Previous();
		Assert.Equal(4, RoomMultiplayerMenu.instance.maxAi);
	}

	[Fact]
	public void MaxAiPickerShowsTheStartChoice()
	{
		ListHandlerMaxAi picker = MaxAiPicker(1, 2, 4, 8);
		Assert.Equal("4", picker.text.text);
		Assert.Equal(4, RoomMultiplayerMenu.instance.maxAi);
	}
}
