/// <summary>
/// A draw function that GUIMasterManager.Render calls on every IMGUI pass.
/// </summary>
public delegate void RenderDelegate();
