/*
 * Tests the avatar list: how it reads and rewrites avatarList.ini, adds a file chosen at a console
 * prompt, selects and removes entries, shows the preview only while enabled, and sizes itself.
 * Most tests write empty avatar files and the list file into the data folder before Start, so the
 * list reads them as the scene starts. The assertions then compare the filenames of the
 * AvatarSelect children, in child order, with the lines of the rewritten file.
 */
using UnityEngine.UI;

public class AvatarListTests : SceneTest
{
	static AvatarList List => Get<AvatarList>("AvatarList");
	static string[] Listed => List.GetComponentsInChildren<AvatarSelect>().Select(a => a.filename).ToArray();
	string ListFile => DataFile("avatarList.ini");

	/// <summary>
	/// An empty file is enough here, because only the path has to exist: the first test shows that
	/// a path with no file behind it is dropped.
	/// </summary>
	string Avatar(string name)
	{
		File.WriteAllText(DataFile(name), "");
		return DataFile(name);
	}

	[Fact]
	public void StartListsTheExistingPathsAndSelectsAvatarToLoad()
	{
		string a = Avatar("a.vrm"), b = Avatar("b.vrm");
		// The blank line and the missing gone.vrm are dropped, and b and a keep their order, so
		// both the list and the rewritten file expect [b, a].
		File.WriteAllLines(ListFile, new[] { b, "", DataFile("gone.vrm"), a });
		Start(0);
		List.avatarToLoad = a;
		Frames(1);
		Assert.Equal(new[] { b, a }, Listed);
		Assert.Equal(new[] { b, a }, File.ReadAllLines(ListFile));
		// Index 2 is the child after the two avatar entries, so the Add item sits after the listed
		// avatars.
		Assert.Equal("Add", List.transform.GetChild(2).gameObject.name);
		Assert.Equal(a, AvatarSelect.selectedAvatar.filename);
	}

	[Fact]
	public void WithNoAvatarThePreviewShowsTheDefault()
	{
		Start();
		Assert.Equal(AvatarPreview.defaultAvatar, AvatarPreview.instance.shownFile);
	}

	[Fact]
	public void OpenAvatarAddsAChosenFileOnceAndOpensInItsFolderNext()
	{
		string a = Avatar("a.vrm");
		Start();
		StringWriter shown = new StringWriter();
		Console.SetOut(shown);
		// Chosen, cancelled, then chosen again.
		Console.SetIn(new StringReader(a + "\n\n" + a + "\n"));
		// Each call reads one line: a is added, the blank line cancels, and the second a is not
		// added again, so only [a] remains.
		for (int i = 0; i < 3; i++) List.OpenAvatar();
		Assert.Equal(new[] { a }, Listed);
		Assert.Equal(new[] { a }, File.ReadAllLines(ListFile));
		Assert.Contains("Load VRM avatar in " + data + ": VRM avatar (*.vrm)", shown.ToString());
	}

	[Fact]
	public void SelectShowsTheAvatarAndRemoveTakesItAway()
	{
		string a = Avatar("a.vrm");
		File.WriteAllLines(ListFile, new[] { a });
		Start();
		Button select = Get<Button>("SelectButton");
		List.SelectAvatar(a);
		Assert.Equal(a, AvatarSelect.selectedAvatar.filename);
		Assert.True(select.interactable);
		Assert.Equal(a, AvatarPreview.instance.shownFile);
		List.RemoveAvatar();
		Assert.Empty(Listed);
		Assert.Empty(File.ReadAllLines(ListFile));
		// After removal nothing is selected, the preview shows no file, and the select button is
		// not interactable.
		Assert.True(AvatarSelect.selectedAvatar == null);
		Assert.Null(AvatarPreview.instance.shownFile);
		Assert.False(select.interactable);
	}

	[Fact]
	public void ThePreviewShowsWhileTheListIsEnabled()
	{
		Start();
		List.enabled = false;
		Assert.False(AvatarPreview.instance.gameObject.activeSelf);
		List.enabled = true;
		Assert.True(AvatarPreview.instance.gameObject.activeSelf);
	}

	[Fact]
	public void ListHeightIsItsActiveChildrenAndSpacing()
	{
		File.WriteAllLines(ListFile, new[] { Avatar("a.vrm"), Avatar("b.vrm") });
		Start();
		RectTransform rect = (RectTransform)List.transform;
		Assert.Equal(100, rect.sizeDelta.y);
		Program.objects["Add"].SetActive(false);
		Frames(1);
		// Hiding Add drops the height from 100 to 65.
		Assert.Equal(65, rect.sizeDelta.y);
		foreach (AvatarSelect item in List.GetComponentsInChildren<AvatarSelect>()) item.gameObject.SetActive(false);
		Frames(1);
		// With no active children the height stays at 65 until allowNoHeight is set, and then it
		// becomes 0.
		Assert.Equal(65, rect.sizeDelta.y);
		Get<AdjustVerticalLayoutSize>("AvatarList").allowNoHeight = true;
		Frames(1);
		Assert.Equal(0, rect.sizeDelta.y);
	}
}
