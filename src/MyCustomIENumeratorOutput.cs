/*
 * Carries a background step's result: the producer calls SetOutput, which marks it done, or
 * SetFailed, which leaves done false; the consumer polls IsDone and Failed before reading
 * GetOutput.
 */
using UnityEngine;


public class MyCustomIENumeratorOutput
{
  private object output;
  private bool isDone;
  private bool failed;
  
  public MyCustomIENumeratorOutput ()
  {
 
  }
  
  public void SetOutput (object obj)
  {
    output = obj;
    isDone = true;
  }
  
  public object GetOutput ()
  {
    if (!IsDone ()) {
      DebugHelper.LogError( "MyCustomIENumeratorOutput: GetOuput but is not done yet!");
    }
    return output;
  }

  
  public bool IsDone ()
  {
    return isDone;
  }
  
  public void SetFailed ()
  {
    failed = true;
  }
  
  public bool Failed ()
  {
    return failed;
  }
}
