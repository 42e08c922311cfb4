/// <summary>
/// Global.asax inherits this class: Mono generates its own ASP.global_asax from Global.asax.
/// </summary>
public class GlobalApplication : ASP.global_asax { }
