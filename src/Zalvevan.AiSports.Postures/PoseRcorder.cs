/*
 * Records detected poses in a LiteDB file and plays them back. Pushing stores each Human in the
 * "poses" collection, keyed by a millisecond timestamp. Replay reads the records in Id order on a
 * background task and calls a handler for each frame. Between frames it waits either a fixed delay
 * or the recorded gap. The database opened in the constructor serves every call until Dispose.
 */
using System;
using LiteDB;
using Zalvevan.AiSports.Inferences.Things;

namespace Zalvevan.AiSports.Postures;

/// <summary>
/// 图形坐标点识别记录
/// </summary>
public class PoseRcorder : IDisposable
{
    private readonly LiteDatabase _db;
    private readonly ILiteCollection<PoseRecord> _collection;
    /// <summary>
    /// Reference point for UniqueId: Ids are the milliseconds elapsed since it, so they grow with
    /// the local clock.
    /// </summary>
    private readonly DateTime _baseDate = new DateTime(2025, 1, 1);
    private bool _disposed;

    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    public PoseRcorder(string dbPath)
    {
        if (string.IsNullOrWhiteSpace(dbPath))
        {
            throw new ArgumentNullException(nameof(dbPath));
        }
        // The full path is resolved first, so a relative path is checked against the folder it
        // really lands in. The file may be new, but that folder must exist.
        dbPath = Path.GetFullPath(dbPath);
        var rootPath = Path.GetDirectoryName(dbPath);
        if (!Directory.Exists(rootPath))
        {
            throw new DirectoryNotFoundException($"{rootPath} 路径不存在");
        }
        _db = new LiteDatabase($"Filename={dbPath}");
        _collection = _db.GetCollection<PoseRecord>("poses", autoId: BsonAutoId.ObjectId);
    }

    /// <summary>
    /// Ids have one-millisecond resolution and follow DateTime.Now, so they order frames by capture
    /// time and give the gaps that Replay sleeps.
    /// </summary>
    private long UniqueId()
    {
        var date = DateTime.Now - _baseDate;
        return (long)date.TotalMilliseconds;
    }

    public void Pushing(Human human)
    {
        // Null, or a human with null or no keypoints, throws ArgumentNullException. This check
        // runs even after disposal; otherwise a disposed recorder ignores the push.
        if (human == null || human.Keypoints == null || !human.Keypoints.Any())
        {
            throw new ArgumentNullException(nameof(human));
        }
        if (_disposed)
        {
            return;
        }
        var record = new PoseRecord
        {
            Id = UniqueId(),
            Pose = human
        };
        _collection.Insert(record);
    }

    public bool Replay(CancellationToken cancellationToken, Action<Human, int, int> playHandle, int speed = 0)
    {
        if (playHandle == null)
        {
            throw new ArgumentNullException(nameof(playHandle));
        }
        //计算总数
        var total = _collection.Count();
        if (total < 1)
        {
            return false;
        }
        //遍历数据
        var records = _collection.FindAll().OrderBy(m => m.Id);
        // The query is deferred, so FirstOrDefault here and each Skip(index).Take(1) below re-run
        // FindAll and the sort before stepping to the record.
        var current = records.FirstOrDefault();
        // Playback runs on a thread-pool task, so Replay returns true at once. playHandle is
        // called off the caller's thread with a 1-based frame number and the total counted above.
        Task.Run(() =>
        {
            var index = 0;
            while (current != null)
            {
                // Cancellation is only seen here, so a sleep already in progress runs to its end
                // first.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }
                // 获取帧内容
                playHandle.Invoke(current.Pose, index + 1, total);
                if (index + 1 >= total)
                {
                    break;
                }
                //计算下一帧
                index += 1;
                var next = records.Skip(index).Take(1).FirstOrDefault();

                var interval = speed;
                // A speed of 1 or more is a fixed delay in ms; otherwise the Id gap is used,
                // capped at 1000. Example: Ids 5000 and 5040 sleep 40 ms; Ids 5000 and 9000 sleep
                // 1000 ms.
                if (interval < 1 && next != null)
                {
                    interval = Convert.ToInt32(next.Id - current.Id);
                    interval = Math.Min(interval, 1000);
                }
                Thread.Sleep(interval);
                //记录下一帧
                current = next;
            }
        });
        return true;
    }

    public int Counts()
    {
        return _collection.Count();
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }
        // Pushing is the only method that checks the flag set here.
        _db?.Dispose();
        _disposed = true;
    }
}
