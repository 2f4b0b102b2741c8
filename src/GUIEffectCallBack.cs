/// <summary>
/// Called when a GUI slide effect finishes, with the ID of the effect element.
/// </summary>
public delegate void GUIEffectCallBack(int EffectID);
