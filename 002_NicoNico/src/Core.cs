/*
 * Provides static helpers that dispose objects which may or may not implement IDisposable, either
 * singly or across a collection or dictionary, and that convert between Unix seconds and local
 * DateTime. It also hides the static Equals and ReferenceEquals inherited from object, so calling
 * them through Core throws instead of comparing.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace NicoNico
{
    /// <summary>
    /// ランタイムレベルでの基本機能を定義しています。
    /// </summary>
    public static class Core
    {
        /// <summary>
        /// IDisposeインターフェイスを実装しているオブジェクトを開放します。
        /// </summary>
        /// <param name="target">IDisposeインターフェイスを実装しているオブジェクト</param>
        public static void Dispose(object target)
        {
            // Null and non-disposable values are ignored.
            var disposable = target as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }
        /// <summary>
        /// IDisposeインターフェイスを実装しているオブジェクトを開放し、nullを代入します。
        /// </summary>
        /// <param name="target">開放するオブジェクト</param>
        public static void Dispose(ref object target)
        {
            // Only a disposed target is set to null; a non-disposable value stays as it was.
            // Because the parameter is ref object, the caller must pass a variable declared as
            // object.
            var disposable = target as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
                target = null;
            }
        }

        /// <summary>
        /// IDisposeインターフェイスを実装しているオブジェクトを開放し、コレクションを削除します。
        /// </summary>
        /// <param name="target">開放し、削除する対象</param>
        public static void Dispose(IDictionary target)
        {
            // Values is an ICollection, so this calls the collection overload; keys are not
            // disposed. If a Dispose throws, Clear is not reached.
            Core.Dispose(target.Values);
            target.Clear();
        }

        /// <summary>
        /// 要素にIDisposeインターフェイスを実装しているオブジェクトを開放します。
        /// </summary>
        /// <param name="target">開放する対象</param>
        public static void Dispose(ICollection target)
        {
            IDisposable disposable;
            foreach (var dispose in target)
            {
                // Null elements and elements without IDisposable are skipped.
                disposable = dispose as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        /// <summary>
        /// UNIX時間をローカル時間に変換します。
        /// </summary>
        /// <param name="unixTime">UNIX時間</param>
        /// <returns>ローカル時間</returns>
        public static DateTime UnixtimeToLocaltime(long unixTime)
        {
            var result = new DateTime(1970, 1, 1); // universal time
            // For example, 86400 gives 2 Jan 1970 00:00 universal time before the conversion to
            // the machine's zone; negative values land before 1970.
            result = result.AddSeconds(unixTime);
            result = TimeZone.CurrentTimeZone.ToLocalTime(result);
            return result;
        }

        /// <summary>
        /// ローカル時間をUNIX時間に変換します。
        /// </summary>
        /// <param name="localTime">ローカル時間</param>
        /// <returns>UNIX時間</returns>
        public static long LocaltimeToUnixtime(DateTime localTime)
        {
            var origin = new DateTime(1970, 1, 1).ToFileTimeUtc();
            // File times and TimeSpan ticks are both in 100 ns units, so the difference divides to
            // whole seconds, truncated toward zero: 10 s after the origin is 100,000,000 /
            // 10,000,000 = 10.
            return (localTime.ToFileTimeUtc() - origin) / TimeSpan.TicksPerSecond;
        }

        #region 隠蔽

        /// <summary>
        /// Without these, Core.Equals and Core.ReferenceEquals would resolve to object's static
        /// methods; these throw if called and are kept out of editor completion.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Core.Equals は隠蔽するために実装されたメソッドです。")]
        public static new bool Equals(object a, object b)
        { throw new InvalidOperationException(); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Core.ReferenceEquals は隠蔽するために実装されたメソッドです。")]
        public static new bool ReferenceEquals(object objA, object objB)
        { throw new InvalidOperationException(); }

        #endregion 隠蔽
    }
}
