/*
 * Base for the format-specific parsers. Parse routes a response to a command, and each subclass
 * overrides the one ToObject overload that matches its input, text or bytes. Both overloads return
 * default(T) unless overridden, so calling the wrong one yields null or zero without an error.
 */
using UnityEngine;

namespace VELBEVEX.Network
{
  /**
    パース処理の基底クラス
    ※　byte[]とstringを扱うので、c#のcharパースには充分注意が必要
  */
  public abstract class NwParseBase
  {
    /// <summary>
    /// Result and the Data structs are plain containers. Each Data holds one to nine values in
    /// positional fields _00 upward, typed by its parameters in order, so a map keyed _00, _01 and
    /// so on fits them field by field.
    /// </summary>
    public class Result<T>
    {
      public T data;
    }

    public struct Data<_T00>
    {
      public _T00 _00;
    }

    public struct Data<_T00, _T01>
    {
      public _T00 _00;
      public _T01 _01;
    }

    public struct Data<_T00, _T01, _T02>
    {
      public _T00 _00;
      public _T01 _01;
      public _T02 _02;
    }

    public struct Data<_T00, _T01, _T02, _T03>
    {
      public _T00 _00;
      public _T01 _01;
      public _T02 _02;
      public _T03 _03;
    }

    public struct Data<_T00, _T01, _T02, _T03, _T04>
    {
      public _T00 _00;
      public _T01 _01;
      public _T02 _02;
      public _T03 _03;
      public _T04 _04;
    }

    public struct Data<_T00, _T01, _T02, _T03, _T04, _T05>
    {
      public _T00 _00;
      public _T01 _01;
      public _T02 _02;
      public _T03 _03;
      public _T04 _04;
      public _T05 _05;
    }

    public struct Data<_T00, _T01, _T02, _T03, _T04, _T05, _T06>
    {
      public _T00 _00;
      public _T01 _01;
      public _T02 _02;
      public _T03 _03;
      public _T04 _04;
      public _T05 _05;
      public _T06 _06;
    }

    public struct Data<_T00, _T01, _T02, _T03, _T04, _T05, _T06, _T07>
    {
      public _T00 _00;
      public _T01 _01;
      public _T02 _02;
      public _T03 _03;
      public _T04 _04;
      public _T05 _05;
      public _T06 _06;
      public _T07 _07;
    }

    public struct Data<_T00, _T01, _T02, _T03, _T04, _T05, _T06, _T07, _T08>
    {
      public _T00 _00;
      public _T01 _01;
      public _T02 _02;
      public _T03 _03;
      public _T04 _04;
      public _T05 _05;
      public _T06 _06;
      public _T07 _07;
      public _T08 _08;
    }

    /// <summary>
    /// Implementations choose between the command's normal and error parsing based on the response.
    /// </summary>
    public abstract NetworkError Parse(NwCmdBase cmd, HttpResponse response);

    protected NwParseBase() { }

    public virtual T ToObject<T>(string text)
    {
      return default(T);
    }

    public virtual T ToObject<T>(byte[] bytes)
    {
      return default(T);
    }
  }
}
