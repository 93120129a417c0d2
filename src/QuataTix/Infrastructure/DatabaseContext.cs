using System;
using Microsoft.EntityFrameworkCore;
using QuataTix.Models.POCO;
using Autofac;
using Microsoft.Data.Sqlite;
using System.Data.Common;
using System.Threading.Tasks;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using ElapsedEventHandler = System.Timers.ElapsedEventHandler;

namespace QuataTix.Infrastructure
{
    /// <summary>
    /// Контекст для работы с базой данных
    /// </summary>
    public class DatabaseContext : DbContext, IDatabaseContext, IStartable
    {
        #region Переменные и константы

        /// <summary>
        /// Регистратор событий.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger("Database");

        private readonly string _dbFilePath;

        private readonly Timer _saveTimer;

        private bool _autoSaveChangesEnabled;

        /// <summary>
        /// Путь до файла базы данных.
        /// </summary>
        private static readonly string DefaultDatabasePath = string.Concat(ApplicationDirectory.GetDataDirectory(), "\\db.sqlite");

        #endregion

        #region Конструкторы

        /// <summary>
        /// Создаёт новый экземпляр контекста для работы с базой данных.
        /// </summary>
        public DatabaseContext()
        {
            // A second running copy works on an in-memory database so two processes never write
            // the same file; the choice is fixed for this instance's lifetime.
            if (UseInMemoryDatabase)
            {
                Logger.Info("This application instance will use in-memory database");
                _dbFilePath = ":memory:";
            }
            else
            {
                _dbFilePath = DefaultDatabasePath;
            }

            // Fires every 5000 ms and keeps firing; each tick calls SaveChanges, which writes only
            // when the tracker holds changes.
            _saveTimer = new Timer(5000) {AutoReset = true};
            _saveTimer.Elapsed += OnSaveTimerElapsed;

            // Automatic change detection is off, so edits to loaded entities are only saved once
            // they are marked, as SetModifiedStateForParameterEntry does.
            AutoTrackChangesEnabled = false;
            // Going through the property, not the field, also starts the save timer.
            AutoSaveChangesEnabled = true;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Возвращает ил задаёт признак, определяющий возможность автоматического сохранения внесённых данных через определённые промежутки.
        /// </summary>
        public bool AutoSaveChangesEnabled
        {
            get => _autoSaveChangesEnabled;
            set
            {
                _autoSaveChangesEnabled = value;
                // The flag and the timer are kept in step: true starts the timer, false stops it.
                if (value) _saveTimer.Start();
                else _saveTimer.Stop();
            }
        }

        /// <summary>
        /// Возвращает ил задаёт признак, определяющий возможность автоматического отслеживания изменений в базе данных.
        /// </summary>
        public bool AutoTrackChangesEnabled
        {
            get => ChangeTracker.AutoDetectChangesEnabled;
            set => ChangeTracker.AutoDetectChangesEnabled = value;
        }

        /// <summary>
        /// Параметры СПКА.
        /// </summary>
        public DbSet<Parameter> Parameters { get; set; }

        /// <summary>
        /// Группы параметров СПКА.
        /// </summary>
        public DbSet<ParameterGroup> ParameterGroups { get; set; }

        /// <summary>
        /// Группы для статуса.
        /// </summary>
        public DbSet<StatusGroup> StatusGroups { get; set; }

        /// <summary>
        /// Статус ППКБИ.
        /// </summary>
        public DbSet<Status> Statuses { get; set; }

        /// <summary>
        /// Наименования двигателей.
        /// </summary>
        public DbSet<Motor> Motors { get; set; }

        /// <summary>
        /// Наименование цепи привода.
        /// </summary>
        public DbSet<DriveType> DriveTypes { get; set; }

        /// <summary>
        /// Наименования типов команд.
        /// </summary>
        public DbSet<InstructionType> InstructionTypes { get; set; }

        /// <summary>
        /// Регистрируемый сигнал.
        /// </summary>
        public DbSet<OscilloscopeSignal> OscilloscopeSignals { get; set; }

        /// <summary>
        /// Цвет сигналов.
        /// </summary>
        public DbSet<Description> Descriptions { get; set; }

        /// <summary>
        /// Условия выделения сигнала.
        /// </summary>
        public DbSet<UpdateCondition> UpdateConditions { get; set; }

        /// <summary>
        /// Шаблоны записываемых сигналов.
        /// </summary>
        public DbSet<Detail> Details { get; set; }

        /// <summary>
        /// Логические сигналы осциллографа БУ.
        /// </summary>
        public DbSet<LogicOscilloscopeSignal> LogicOscilloscopeSignals { get; set; }

        /// <summary>
        /// Основные единицы измерения.
        /// </summary>
        public DbSet<Unit> Units { get; set; }

        /// <summary>
        /// Группы для отображения сигналов осциллографа БУ.
        /// </summary>
        public DbSet<SignalGroup> SignalGroups { get; set; }

        /// <summary>
        /// Частоты временных шагов осциллографа основного бортового компьютера.
        /// </summary>
        public DbSet<SamplingRate> SamplingRates { get; set; }

        #endregion

        /// <summary>
        /// Событие, произошедшее при обновлении данных.
        /// </summary>
        public event Action DbChanged;

        #region Внутренние методы и свойства

        /// <summary>
        /// Always checks the on-disk path, even when this instance uses the in-memory database.
        /// </summary>
        private bool IsDatabaseFileExists => System.IO.File.Exists(DefaultDatabasePath);

        private bool UseInMemoryDatabase => ApplicationPreparer.AnotherProcessFound;

        /// <summary>
        /// Вызывается время конфигурации.
        /// </summary>
        /// <param name="optionsBuilder">Параметры конфигурации.</param>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Foreign key enforcement is turned off for this connection.
            var connectionStringBuilder = new SqliteConnectionStringBuilder
                {DataSource = _dbFilePath, ForeignKeys = false};
            optionsBuilder.UseSqlite(connectionStringBuilder.ConnectionString);
        }

        /// <summary>
        /// Создание и заполнение базы данных, при её отсутствии.
        /// </summary>
        private async Task InitDefaultDatabaseAsync()
        {
            Logger.Debug("Initialize the default database.");
            // The script runs on the context's own connection, so it also seeds an in-memory
            // database when no file exists.
            var connection = Database.GetDbConnection();
            await connection.OpenAsync();
            await connection.SeedEmptyDatabaseAsync();
        }

        /// <summary>
        /// Copies the on-disk database into this context's connection with the SQLite backup API;
        /// for an in-memory database the copy lives as long as that connection stays open.
        /// </summary>
        private async Task CloneDatabaseFromFile()
        {
            var connectionStringBuilder = new SqliteConnectionStringBuilder
                {DataSource = DefaultDatabasePath, ForeignKeys = false};

            using (var sourceConnection = new SqliteConnection(connectionStringBuilder.ConnectionString))
            {
                var currentConnection = (SqliteConnection) Database.GetDbConnection();
                await sourceConnection.OpenAsync();
                await currentConnection.OpenAsync();
                sourceConnection.BackupDatabase(currentConnection);
            }
        }

        private async Task InitDatabase()
        {
            // With no file, the schema and data come from the embedded script; with a file and the
            // file-backed mode, EF opens the file directly and nothing needs doing.
            if (!IsDatabaseFileExists) await InitDefaultDatabaseAsync();
            else
            {
                if (UseInMemoryDatabase)
                {
                    await CloneDatabaseFromFile();
                }
            }
        }

        /// <summary>
        /// Асинхронная загрузка контекста.
        /// </summary>
        private async Task LoadContextAsync()
        {
            // Loads every set into the local cache once, at startup.
            await Parameters.LoadAsync();
            await ParameterGroups.LoadAsync();
            await StatusGroups.LoadAsync();
            await Statuses.LoadAsync();
            await Motors.LoadAsync();
            await DriveTypes.LoadAsync();
            await InstructionTypes.LoadAsync();
            await OscilloscopeSignals.LoadAsync();
            await Descriptions.LoadAsync();
            await UpdateConditions.LoadAsync();
            await Details.LoadAsync();
            await LogicOscilloscopeSignals.LoadAsync();
            await Units.LoadAsync();
            await SignalGroups.LoadAsync();
            await SamplingRates.LoadAsync();
        }

        #endregion

        #region Реализация интерфесов

        /// <summary>
        /// Запускает работу контекста по работе с базой данных.
        /// </summary>
        public async void Start()
        {
            // Async void: callers cannot await it, and an exception here is not returned to the
            // caller.
            await InitDatabase();
            await LoadContextAsync();
        }

        /// <summary>
        /// Сбрасывает все не сохранённые изменения.
        /// </summary>
        public void UndoChanges()
        {
            try
            {
                // Modified entries go back to Unchanged, which also puts their original property
                // values back; deleted ones are re-read from the database, and added ones are
                // dropped.
                foreach (var entry in ChangeTracker.Entries())
                {
                    switch (entry.State)
                    {
                        case EntityState.Modified:
                            entry.State = EntityState.Unchanged;
                            break;
                        case EntityState.Deleted:
                            entry.Reload();
                            break;
                        case EntityState.Added:
                            entry.State = EntityState.Detached;
                            break;
                    }
                }

                // Raised only when the whole loop completes; any exception is logged instead.
                DbChanged?.Invoke();
            }

            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Устанавливает признак необходимости сохранения во вхождение, если свойство изменилось
        /// </summary>
        /// <param name="parameter">Параметр СПКА</param>
        public void SetModifiedStateForParameterEntry(Parameter parameter)
        {
            // Needed because automatic change detection is off; without it a changed parameter is
            // never saved.
            Entry(parameter).State = EntityState.Modified;
        }

        #endregion

        #region Обработчик событий

        /// <summary>
        /// Возникает, когда истекает время сохранения изменений.
        /// </summary>
        private void OnSaveTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // The timer runs on a pool thread; the save runs on the UI thread, which uses the context.
            if (AutoSaveChangesEnabled) Caliburn.Micro.Execute.OnUIThread(() => SaveChanges());
        }

        #endregion

        public override int SaveChanges()
        {
            // Skips the database round trip when nothing is pending and returns 0.
            if (ChangeTracker.HasChanges())
            {
                try
                {
                    // A save failure is logged, the pending changes stay tracked, and 0 is
                    // returned, so the next tick tries again.
                    return base.SaveChanges();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }

            return 0;
        }
    }
}
