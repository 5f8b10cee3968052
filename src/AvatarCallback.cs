/// <summary>
/// HTTPClient.GetAvatar's answer; never null, an unreadable body gives an empty model.
/// </summary>
public delegate void AvatarCallback(AvatarModel model);
