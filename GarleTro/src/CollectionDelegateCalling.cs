/// <summary>
/// When a collection set callback fires: once the set data, its item data or its item objects are local.
/// </summary>
public enum CollectionDelegateCalling { SetDataLocal, AllItemDataLocal, AllItemObjectsLocal }
