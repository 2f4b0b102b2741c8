/// <summary>
/// SpriteHelper 的動畫設定也能寫成 animator.SetBuildingSpriteAnimator(name) 的形式。
/// </summary>
public static class SpriteAnimatorExtensions
{
	/// <summary>
	/// Both methods pass their arguments unchanged to the same-named SpriteHelper methods and add
	/// no logic of their own.
	/// </summary>
	public static void SetBuildingSpriteAnimator(this tk2dSpriteAnimator spriteAnimator, string spriteName)
	{
		SpriteHelper.SetBuildingSpriteAnimator(spriteAnimator, spriteName);
	}

	public static void SetDecorationSpriteAnimator(this tk2dSpriteAnimator spriteAnimator, string spriteName)
	{
		SpriteHelper.SetDecorationSpriteAnimator(spriteAnimator, spriteName);
	}
}
