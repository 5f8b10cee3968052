/*
 * Avatar-list response: ResponseModel's code and msg plus an array of id/avatar string pairs.
 */
using System;

public class AvatarModel : ResponseModel
{
    public AvatarData data;
}

[Serializable]
public class AvatarData
{
    public Avatar[] lists;
}

[Serializable]
public class Avatar
{
    public string id;
    public string avatar;
}
