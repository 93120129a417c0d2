/*
 * Shows the application's current log file in a window as colour-coded paragraphs and appends new
 * lines while the file grows. The constructor resolves the log file's name and path and creates a
 * file watcher. If the directory or file is missing, it keeps a message in LogName instead, and
 * activation then does nothing. On activation the whole file is read into a new FlowDocument and
 * the watcher is started. Each write then reads on from the stored byte offset and appends the new
 * paragraphs on the UI thread. Deactivation detaches the document and stops the watcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using QuataTix.Infrastructure;
using Caliburn.Micro;

namespace QuataTix.ViewModels.Windows
{
    public sealed class LogViewModel : Screen, IDisposable
    {
        private FlowDocument _log;
        private readonly string _logName;
        private readonly string _logPath;
        /// <summary>
        /// Byte offset where the next incremental read starts; taken from the underlying stream
        /// position, which a StreamReader advances as it fills its buffer.
        /// </summary>
        private long _logLength;
        /// <summary>
        /// Widest line seen so far, at 7 units per character; applied as the document's
        /// MinPageWidth and never reduced.
        /// </summary>
        private int _minWidth;
        private ScrollViewer _scroll;
        /// <summary>
        /// Vertical offset last recorded by OnScrollChanged; ScrollToEnd compares it with
        /// ScrollableHeight to decide whether to follow new lines.
        /// </summary>
        private double _lastPosition;
        private readonly FileSystemWatcher _watcher;
        private bool _isLogTooBig;
        /// <summary>
        /// Count of one: reads queued on the UI thread can interleave at their awaits, and each
        /// must start from the offset the previous one stored.
        /// </summary>
        private readonly SemaphoreSlim _readLock = new SemaphoreSlim(1, 1);
        private bool _logFileExists;
        /// <summary>
        /// Limit in bytes on how far into the file lines are read.
        /// </summary>
        private const long MaxLogSize = 1000000;

        public LogViewModel()
        {
            DisplayName = "LogViewer";

            var logDir = ApplicationDirectory.GetLogsDirectory();
            try
            {
                // Throws when the directory or file is missing; both cases leave _logPath and
                // _watcher null.
                _logName = GetCurrentLogName(logDir);
            }
            catch (FileNotFoundException)
            {
                _logName = "Log file not found";
                _logFileExists = false;
                return;
            }
            catch (DirectoryNotFoundException)
            {
                _logName = "Logs directory not found";
                _logFileExists = false;
                return;
            }

            _logFileExists = true;
            // Only the file name of LogFilePath is used here, joined to the logs directory.
            _logPath = logDir + @"\" + LogName;

            // The filter is the exact file name; events are not raised until activation sets
            // EnableRaisingEvents.
            _watcher = new FileSystemWatcher(logDir, _logName)
            {
                NotifyFilter = NotifyFilters.LastWrite
            };
        }

        ~LogViewModel()
        {
            Dispose();
        }

        private void GetAllMessages()
        {
            try
            {
                using var fs = new FileStream(_logPath, FileMode.Open, FileAccess.Read);
                using var sr = new StreamReader(fs);
                var doc = new FlowDocument();
                // The document is built anew from the start of the file, so the limit is too.
                _isLogTooBig = false;
                while (!sr.EndOfStream)
                {
                    // Position before each line, so the size check can stop before reading past
                    // the limit.
                    _logLength = sr.BaseStream.Position;

                    if (!_isLogTooBig && _logLength > MaxLogSize)
                    {
                        _isLogTooBig = true;
                        doc.Blocks.Add(CreateParagraph("..."));
                        break;
                    }

                    // The flag persists until the next activation, so once it is set no further
                    // lines are read, including from later appends.
                    if (_isLogTooBig)
                    {
                        break;
                    }

                    var line = sr.ReadLine();
                    var paragraph = CreateParagraph(line);
                    UpdateWidth(line);

                    doc.Blocks.Add(paragraph);
                }
                // Stored so that GetNewMessagesAsync resumes from the end of what was shown.
                _logLength = sr.BaseStream.Position;
                Log = doc;
                Log.MinPageWidth = _minWidth;
                // The scroll viewer can only be found once the document is placed in its view.
                Log.Loaded += OnLogLoaded;
            }
            catch (Exception)
            {
                // Any read failure shows a single "..." paragraph instead of the file.
                Log = new FlowDocument();
                Log.Blocks.Add(CreateParagraph("..."));
                Log.MinPageWidth = _minWidth;
                Log.Loaded += OnLogLoaded;
            }
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);

            if (!_logFileExists)
            {
                return;
            }

            GetAllMessages();
            // Subscribed after the initial read, so changes are appended to the finished document.
            _watcher.Changed += OnLogFileChanged;
            _watcher.EnableRaisingEvents = true;
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            try
            {
                if (Log != null)
                {
                    Log.Loaded -= OnLogLoaded;
                    // Clearing Log makes later appends from queued change callbacks skip via Log?.
                    Log = null;
                }

                if (_logFileExists)
                {
                    _watcher.Changed -= OnLogFileChanged;
                    _watcher.EnableRaisingEvents = false;
                }
            }
            finally
            {
                await base.OnDeactivateAsync(close, cancellationToken);
            }
        }

        private void OnLogLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (Log.Parent is FlowDocumentScrollViewer flowDocumentScrollViewer)
            {
                // The inner ScrollViewer is the template part named PART_ContentHost.
                _scroll = flowDocumentScrollViewer.Template.FindName("PART_ContentHost", flowDocumentScrollViewer) as ScrollViewer;
                if (_scroll != null)
                {
                    _scroll.ScrollToBottom();
                    _scroll.ScrollChanged += OnScrollChanged;
                }
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only vertical movement updates the remembered position.
            if (Math.Abs(e.VerticalChange) > 0)
            {
                _lastPosition = e.VerticalOffset;
            }
        }

        public FlowDocument Log
        {
            get => _log;
            set
            {
                _log = value;
                NotifyOfPropertyChange(() => Log);
            }
        }

        public string LogName => _logName;

        private static string GetCurrentLogName(string logsDirectoryPath)
        {
            if (!Directory.Exists(logsDirectoryPath))
            {
                throw new DirectoryNotFoundException("Logs directory not exists");
            }

            if (!File.Exists(ApplicationPreparer.LogFilePath))
            {
                throw new FileNotFoundException("Log file not exists");
            }

            return Path.GetFileName(ApplicationPreparer.LogFilePath);
        }

        private void OnLogFileChanged(object sender, FileSystemEventArgs e)
        {
            // Guards against events for other files in the same directory.
            if (e.Name != _logName)
            {
                return;
            }

            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Changed:

                    // The watcher raises events off the UI thread, and FlowDocument blocks may
                    // only be changed on the thread that owns them.
                    Execute.OnUIThread(async () =>
                    {
                        Log?.Blocks.AddRange(await GetNewMessagesAsync());
                        ScrollToEnd();
                    });

                    break;

                case WatcherChangeTypes.Renamed:
                case WatcherChangeTypes.Deleted:

                    // Later calls to GetNewMessagesAsync then return an empty list without opening
                    // the file.
                    _logFileExists = false;
                    break;
            }
        }

        private async Task<IEnumerable<Paragraph>> GetNewMessagesAsync()
        {
            var paragraphs = new List<Paragraph>();

            if (!_logFileExists)
            {
                return paragraphs;
            }

            // One read at a time, so each resumes where the previous one ended.
            await _readLock.WaitAsync();
            try
            {
                using var fs = new FileStream(_logPath, FileMode.Open, FileAccess.Read);
                using var sr = new StreamReader(fs);
                // Skips the bytes already shown, so only appended text is read.
                sr.BaseStream.Position = _logLength;

                while (!sr.EndOfStream)
                {
                    _logLength = sr.BaseStream.Position;

                    if (!_isLogTooBig && _logLength > MaxLogSize)
                    {
                        _isLogTooBig = true;
                        paragraphs.Add(CreateParagraph("..."));
                        break;
                    }

                    if (_isLogTooBig)
                    {
                        break;
                    }

                    var line = await sr.ReadLineAsync();
                    paragraphs.Add(CreateParagraph(line));
                    UpdateWidth(line);
                }
                _logLength = sr.BaseStream.Position;
                // Lines read here may have widened the document.
                Log.MinPageWidth = _minWidth;
            }
            catch (Exception)
            {
                // nothing
            }
            finally
            {
                // Released in finally so a failed read does not block all later ones.
                _readLock.Release();
            }

            return paragraphs;
        }

        private void ScrollToEnd()
        {
            // Follows new output only when the user was within 5 units of the bottom: with
            // ScrollableHeight 800, an offset of 797 scrolls, but 600 keeps the view where it is.
            if (_scroll != null && Math.Abs(_lastPosition - _scroll.ScrollableHeight) < 5)
            {
                _scroll?.ScrollToBottom();
            }
        }

        private void UpdateWidth(string newLine)
        {
            // A 120-character line gives 840. A null line gives null, the comparison is false and
            // the width is kept.
            var newLen = newLine?.Length * 7;
            if (newLen > _minWidth)
            {
                _minWidth = newLine.Length * 7;
            }
        }

        private static Paragraph CreateParagraph(string line)
        {
            var paragraph = new Paragraph
            {
                FontWeight = FontWeights.Light,
                FontFamily = new FontFamily("Consolas"),
                FontSize = 12,
                Margin = new Thickness(0, 2, 0, 2),
            };

            // Level names are matched with two spaces on each side, and the first match in this
            // order decides the colours; a line with none keeps the default colours.
            if (line.Contains("  Info  "))
            {
                paragraph.Foreground = Brushes.Black;
            }
            else if (line.Contains("  Debug  "))
            {
                paragraph.Foreground = Brushes.Gray;
            }
            else if (line.Contains("  Trace  "))
            {
                paragraph.Foreground = Brushes.LightGray;
            }
            else if (line.Contains("  Error  "))
            {
                paragraph.Foreground = Brushes.White;
                paragraph.Background = Brushes.Red;
            }
            else if (line.Contains("  Warn  "))
            {
                paragraph.Foreground = Brushes.Black;
                paragraph.Background = Brushes.Yellow;
            }
            else if (line.Contains("  Fatal  "))
            {
                paragraph.Foreground = Brushes.Black;
                paragraph.Background = Brushes.Red;
            }

            paragraph.Inlines.Add(new Run(line));
            return paragraph;
        }

        public void Dispose()
        {
            // The watcher is null when the constructor found no log file.
            _watcher?.Dispose();
        }
    }
}
