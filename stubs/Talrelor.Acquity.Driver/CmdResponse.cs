// Stand-in for the Acquity driver's command reply (Talrelor.Acquity.Driver), written from the calls in
// part 002. Wire format of a reply, shared with AcquityInstrument: the Result name, a line break, then
// the payload (the value on success, the error message otherwise).
using System;

namespace Talrelor.Acquity.Driver
{
  public enum Result
  {
    Success,
    Error
  }

  public enum Cmd
  {
    Launch
  }

  public class CmdResponse
  {
    public CmdResponse(string raw)
    {
      Result result;
      if (string.IsNullOrEmpty(raw))
      {
        Result = Result.Error;
        ErrMessage = "No answer from the driver.";
        return;
      }
      int split = raw.IndexOf('\n');
      string head = split < 0 ? raw : raw.Substring(0, split);
      string payload = split < 0 ? string.Empty : raw.Substring(split + 1);
      if (!Enum.TryParse(head, out result))
      {
        Result = Result.Error;
        ErrMessage = "Unreadable answer from the driver: " + raw;
        return;
      }
      Result = result;
      if (Success)
      {
        Value = payload;
      }
      else
      {
        ErrMessage = payload;
      }
    }

    public static string Create(Result result, string payload)
    {
      return result + "\n" + payload;
    }

    public Result Result { get; private set; }

    public bool Success
    {
      get { return Result == Result.Success; }
    }

    public bool Failed
    {
      get { return !Success; }
    }

    public string ErrMessage { get; private set; }

    private object Value { get; set; }

    public T GetValueOfTypeFromObjectArr<T>()
    {
      return (T)Value;
    }
  }
}
