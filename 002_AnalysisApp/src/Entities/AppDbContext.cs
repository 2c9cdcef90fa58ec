using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.IO;

namespace AnalysisApp.Entities
{
    /// <summary>
    /// The local SQLite database forexanalysis.db in Program.DefaultPath. SQLite creates the file
    /// when the connection first opens, so Database.Exists() is true once the folder exists; the
    /// tables are made by AppDbInitializer on the context's first use.
    /// </summary>
    [DbConfigurationType(typeof(AppDbConfiguration))]
    public class AppDbContext : DbContext
    {
        public AppDbContext()
            : base(new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = Path.Combine(Program.DefaultPath, "forexanalysis.db") }.ConnectionString), true)
        {
        }

        public DbSet<Analyze> Analysis { get; set; }
        public DbSet<Team> Teams { get; set; }
    }

    /// <summary>
    /// Registers System.Data.SQLite with EF6 in code, so no App.config entries are needed. The
    /// netstandard build of SQLiteConnection does not tell its factory, so EF is told it here.
    /// </summary>
    public class AppDbConfiguration : DbConfiguration, IDbProviderFactoryResolver
    {
        public AppDbConfiguration()
        {
            SetProviderFactoryResolver(this);
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetDatabaseInitializer(new AppDbInitializer());
        }

        public DbProviderFactory ResolveProviderFactory(DbConnection connection)
        {
            return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
        }
    }

    /// <summary>
    /// The SQLite provider cannot create a database from the model, so the tables EF maps to
    /// (pluralized class names) are created here when missing.
    /// </summary>
    public class AppDbInitializer : IDatabaseInitializer<AppDbContext>
    {
        public void InitializeDatabase(AppDbContext context)
        {
            context.Database.ExecuteSqlCommand(
                "CREATE TABLE IF NOT EXISTS Analyzes (Id INTEGER PRIMARY KEY, AnalyzeId INTEGER, Nick TEXT, CloudTeamId INTEGER, " +
                "Symbol TEXT, Period INTEGER, CreateDate DATETIME, TemplateFileName TEXT, ImageFileName TEXT, AudioFileName TEXT, " +
                "Note TEXT, Status INTEGER, Status2 TEXT, Scenario TEXT, CorrectionAmount INTEGER);" +
                "CREATE TABLE IF NOT EXISTS Teams (Id INTEGER PRIMARY KEY, CloudTeamId INTEGER, Name TEXT, BrokerRestrictions TEXT, Visibility INTEGER);");
        }
    }
}
