/// <summary>
/// Passes strings through err and sets a flag once any non-empty one passes; the flag can be reset.
/// </summary>
internal class ErrorCollector
{  
  private bool hasError_;

  public ErrorCollector()
  {
    hasError_ = false;
  }

  public string err(string s)
  {
    if ((null != s) && (s.Length > 0))
    {
      hasError_ = true;
    }
    return s;
  }

  public bool hasError
  {
    set {hasError_ = value;}  // Allow reset of error state.
    get {return hasError_;}
  }
}
