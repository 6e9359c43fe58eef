/*
 * Debounces repeated calls per sender: the action runs once, after delay milliseconds have passed
 * without a further Invoke from that sender. InputTime holds the latest call time, and
 * DateTime.MaxValue marks idle. The first call while idle starts a background wait loop. Later
 * calls only move InputTime forward, and Cancel resets it to idle so the loop ends without running
 * the action.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RenveLor.Core.Utils
{
  /// <summary>
  /// 遅延実行を行うためのクラス
  /// </summary>
  public class DelayManager
  {
    /// <summary>
    /// ディレイ対応でのinvokerの管理
    /// </summary>
    private static Dictionary<object, DelayManager> DelayInvokers = new Dictionary<object, DelayManager>();

    /// <summary>
    /// 処理発火までに設定するディレイ
    /// </summary>
    private readonly ulong Delay;
    /// <summary>
    /// ディレイ後に実行する処理
    /// </summary>
    private readonly Action Invoker;
    /// <summary>
    /// 最新の入力時刻
    /// </summary>
    private DateTime InputTime = DateTime.MaxValue;
    /// <summary>
    /// 待機ループの世代
    /// </summary>
    private int Generation;

    /// <summary>
    /// ディレイ対応の処理呼び出し
    /// </summary>
    /// <param name="sender">処理の呼び出し元(参照で区別されます)</param>
    /// <param name="delay">遅延処理のディレイ</param>
    /// <param name="action">ディレイ後に実行する処理</param>
    public static void Invoke(object sender, ulong delay, Action action)
    {
      // The delay and action passed on a sender's first call are kept, so later calls with other
      // values still reuse the stored ones.
      if(!DelayInvokers.ContainsKey(sender))
      {
        DelayInvokers[sender] = new DelayManager(delay, action);
      }

      DelayInvokers[sender].Invoke();
    }

    /// <summary>
    /// ディレイ対応の処理の発火をキャンセル
    /// </summary>
    /// <param name="sender"></param>
    public static void Cancel(object sender)
    {
      if(!DelayInvokers.ContainsKey(sender))
      {
        return;
      }

      DelayInvokers[sender].UpdateTime(DateTime.MaxValue);
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="delay">遅延処理のディレイ</param>
    /// <param name="action">ディレイ後に実行する処理</param>
    private DelayManager(ulong delay, Action action)
    {
      this.Invoker = action;
      this.Delay = delay;
    }

    /// <summary>
    /// 処理を発火
    /// </summary>
    private void Invoke()
    {
      if(!HasDelay)
      {
        UpdateTime(DateTime.Now);
        // Each new loop takes a fresh generation number, so an older loop that wakes after a newer
        // one has started exits instead of firing twice.
        int generation = Interlocked.Increment(ref Generation);

        Task.Run(() => 
        {
          while(HasDelay && generation == Volatile.Read(ref Generation))
          {
            // The wait is measured from the latest input. For example, a delay of 500 with the
            // last input 200 ms ago leaves 300 ms. An input during the sleep makes the next pass
            // sleep again.
            TimeSpan left = TimeSpan.FromMilliseconds(Delay) - (DateTime.Now - InputTime);

            if(left < TimeSpan.Zero)
            {
              DateTime fired = InputTime;
              this.Invoker();
              lock(this)
              {
                // If Invoke was called while the action ran, InputTime no longer equals fired and
                // stays set, so the loop waits and fires once more.
                if(InputTime == fired)
                {
                  InputTime = DateTime.MaxValue;
                }
              }
            }
            else
            {
              Task.Delay(left).Wait();
            }
          }
        });
      }
      else
      {
        UpdateTime(DateTime.Now);
      }
    }

    /// <summary>
    /// ディレイ対応のタイマーの入力時刻を更新する
    /// </summary>
    /// <param name="time"></param>
    private void UpdateTime(DateTime time)
    {
      lock(this)
      {
        InputTime = time;
      }
    }

    /// <summary>
    /// ディレイ中化のフラグ
    /// </summary>
    public bool HasDelay
    {
      get => InputTime != DateTime.MaxValue;
    }
  }
}
