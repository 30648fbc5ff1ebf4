/// <summary>
/// Commands and states of the actors; None is where an actor starts before its first ChangeState.
/// </summary>
public enum eCmd
{
    None,
    Idle,
    MoveTo,
    YanHua,
    BianPao,
    ChunLian,
    JuGong,
    Waiting,
    ClickYH,
    Tweet,
    ZhuoDan
}
