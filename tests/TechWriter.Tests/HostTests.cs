using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Jaltetor.TechWriter;
using Jaltetor.TechWriter.Database;
using Xunit;

namespace TechWriter.Tests
{
  /// <summary>
  /// Sources refreshed from their hosts: SQL Server through stubs/sqlserver_standin.py over a PostgreSQL
  /// database made here, SAS over data sets made here with readstat.
  /// </summary>
  public class HostTests
  {
    const string Database = @"
      CREATE TABLE customer (id serial PRIMARY KEY, name varchar(40) NOT NULL, credit numeric(10,2) CHECK (credit >= 0));
      CREATE TABLE orders (id int GENERATED ALWAYS AS IDENTITY PRIMARY KEY, customer_id int NOT NULL REFERENCES customer(id), placed timestamp);
      CREATE INDEX ix_orders_placed ON orders (placed DESC, customer_id);
      COMMENT ON TABLE customer IS 'People who buy.';
      COMMENT ON COLUMN customer.name IS 'Full name.';
      CREATE VIEW big_customer AS SELECT c.id, c.name AS cname FROM customer c JOIN orders o ON o.customer_id = c.id;
      COMMENT ON VIEW big_customer IS 'Customers who ordered.';
      CREATE FUNCTION order_count(cust int) RETURNS int LANGUAGE sql AS 'SELECT count(*)::int FROM orders WHERE customer_id = cust';
      COMMENT ON FUNCTION order_count(int) IS 'Orders of a customer.';
      CREATE PROCEDURE add_customer(cname varchar, INOUT new_id int) LANGUAGE sql AS 'INSERT INTO customer(name) VALUES (cname) RETURNING id';
      CREATE FUNCTION touch() RETURNS trigger LANGUAGE plpgsql AS 'BEGIN NEW.placed := now(); RETURN NEW; END';
      CREATE TRIGGER orders_touch BEFORE INSERT ON orders FOR EACH ROW EXECUTE FUNCTION touch();
      INSERT INTO customer(name, credit) VALUES ('Ann', 500), ('Bob', 5);";

    /// <summary>Makes the PostgreSQL database, starts the stand-in over it and runs <paramref name="use"/> with its port.</summary>
    static void WithStandIn(Action<int> use)
    {
      var psql = new[] { "-u", "postgres", "--", "psql", "-q", "-v", "ON_ERROR_STOP=1", "-c" };
      Run.Tool("/usr/sbin/runuser", psql.Concat(new[] { "DROP DATABASE IF EXISTS twhost WITH (FORCE)" }).ToArray());
      Run.Tool("/usr/sbin/runuser", psql.Concat(new[] { "DROP ROLE IF EXISTS twhost" }).ToArray());
      Run.Tool("/usr/sbin/runuser", psql.Concat(new[] { "CREATE ROLE twhost LOGIN PASSWORD 'tw-secret'" }).ToArray());
      Run.Tool("/usr/sbin/runuser", psql.Concat(new[] { "CREATE DATABASE twhost OWNER twhost" }).ToArray());
      Run.Tool("psql", "-q", "-v", "ON_ERROR_STOP=1", "postgresql://twhost:tw-secret@127.0.0.1/twhost", "-c", Database);

      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      using (var server = Run.Start("/usr/bin/python3", Path.Combine(Run.Root, "stubs", "sqlserver_standin.py"), port.ToString()))
      {
        try
        {
          server.StandardOutput.ReadLine(); // "listening on ..."
          use(port);
        }
        finally { server.Kill(); }
      }
    }

    /// <summary>Writes a project of the one source with a DocBook and an HTML output; returns its path.</summary>
    static string Project(string source)
    {
      string folder = Path.Combine(Path.GetTempPath(), "tw-host-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, "project.xml"), "<DatabaseProject><Sources>" + source + "</Sources><Outputs>" +
        "<DocBookOutput><Name>docbook</Name><FileName>reference.xml</FileName></DocBookOutput>" +
        "<HtmlOutput><Name>html</Name><FileName>reference.html</FileName></HtmlOutput></Outputs></DatabaseProject>");
      return Path.Combine(folder, "project.xml");
    }

    /// <summary>Returns the built DocBook and the built HTML pages joined, without the space between tags, and deletes the project's folder.</summary>
    static string[] Built(string project)
    {
      string folder = Path.GetDirectoryName(project);
      var built = new[] { File.ReadAllText(Path.Combine(folder, "reference.xml")),
        string.Concat(Directory.GetFiles(folder, "*.html").Select(File.ReadAllText)) };
      built = built.Select(text => Regex.Replace(text, @">\s+<", "><")).ToArray();
      Directory.Delete(folder, true);
      return built;
    }

    /// <summary>Refreshes the project's one source and builds its outputs from the command line; returns them as <see cref="Built"/>.</summary>
    static string[] RefreshAndBuild(string source)
    {
      string project = Project(source);
      var result = Run.ToEnd(Run.TechWriter("/commandline", project, "/refresh"));
      Assert.True(result.Item1 == 0, result.Item3);
      return Built(project);
    }

    /// <summary>Checks the DocBook and the HTML each hold the parts, then the DocBook and the HTML their own.</summary>
    static void Holds(string[] built, string[] both, string[] docBook, string[] html)
    {
      foreach (string part in both.Concat(docBook)) Assert.Contains(part, built[0]);
      foreach (string part in both.Concat(html)) Assert.Contains(part, built[1]);
    }

    static string ShopSource(int port)
    {
      return "<SqlServerSource><Name>Shop</Name><IntegratedSecurity>false</IntegratedSecurity>" +
        "<ServerName>127.0.0.1," + port + "</ServerName><DatabaseName>twhost</DatabaseName>" +
        "<UserName>twhost</UserName><Password>tw-secret</Password></SqlServerSource>";
    }

    static void LoadSqlServer(int port, string password, string database)
    {
      new SqlServerSource("Shop")
      {
        ServerName = "127.0.0.1," + port, DatabaseName = database, IntegratedSecurity = false,
        UserName = "twhost", Password = password
      }.Load(null);
    }

    [Fact]
    public void SqlServerSourceRefreshesFromStandIn()
    {
      WithStandIn(port => Holds(RefreshAndBuild(ShopSource(port)), new[] {
          "People who buy.", "Full name.", "varchar(40)", "int IDENTITY", "customer_credit_check", "ix_orders_placed",
          "placed(-), customer_id", "VW-Shop-big_customer", "Customers who ordered.", "FN-Shop-order_count",
          "Orders of a customer.", "@cust", "PR-Shop-add_customer", "@new_id" },
        new[] { "<para>2</para>", "<td class=\"keyIcon\" width=\"25%\">id</td>",
          "<td>customer</td><td>id</td><td><link", "orders</link></td><td>customer_id</td>" },
        new[] { "<h3>Row Count</h3><p>2</p>", "class=\"key\">id</td>",
          "customer</a></td><td>id</td><td>orders</td><td>customer_id</td>" }));
    }

    [Fact]
    public void SqlServerSourceRefreshesInTheWindow()
    {
      WithStandIn(port =>
      {
        string project = Project(ShopSource(port));
        using (var form = new MainForm(project))
        {
          form.StopSplash();
          form.Show();
          MainWindowTests.Select(form, "project", "Shop");
          Assert.Empty(MainWindowTests.Messages(() => MainWindowTests.Click(form, "&Sources", "&Refresh")));
          MainWindowTests.Select(form, "project", "Shop", "Tables", "orders", "customer_id");
          Assert.Empty(MainWindowTests.Messages(() => MainWindowTests.Click(form, "&Outputs", "&Build All")));
        }
        Holds(Built(project), new[] { "TB-Shop-orders", "People who buy." }, new string[0], new string[0]);
      });
    }

    [Fact]
    public void SqlServerSourceFailsOnWrongPassword()
    {
      WithStandIn(port =>
      {
        var e = Assert.Throws<DataException>(() => LoadSqlServer(port, "wrong", "twhost"));
        Assert.Equal("Connection failed.", e.Message);
        Assert.Equal(18456, ((SqlException)e.InnerException).Number);
      });
    }

    [Fact]
    public void AccessSourceFailsWithoutItsEngine()
    {
      var access = new AccessSource { AccessFile = Path.Combine(Run.Root, "shop.mdb") };
      Assert.Equal("Connection failed.", Assert.Throws<DataException>(() => access.Load(null)).Message);
    }

    [Fact]
    public void SasSourceRefreshesFromDataSets()
    {
      string folder = Path.Combine(Path.GetTempPath(), "tw-sas-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      var source = new SasSource { DataSource = folder };
      Assert.Equal("Connection failed.", Assert.Throws<DataException>(() => source.Load(null)).Message);

      File.WriteAllText(Path.Combine(folder, "cars.csv"), "make,price\nVolvo,25000.5\nFiat,12000\n");
      File.WriteAllText(Path.Combine(folder, "cars.json"), @"{""type"": ""STATA"", ""variables"": [
        {""type"": ""STRING"", ""name"": ""make"", ""label"": ""Maker of the car""},
        {""type"": ""NUMERIC"", ""name"": ""price"", ""label"": ""Asking price""}]}");
      Run.Tool("readstat", Path.Combine(folder, "cars.csv"), Path.Combine(folder, "cars.json"), Path.Combine(folder, "cars.dta"));
      Run.Tool("readstat", Path.Combine(folder, "cars.dta"), Path.Combine(folder, "cars.sas7bdat"));
      string[] built = RefreshAndBuild("<SasSource><Name>Cars</Name><DataSource>" + folder + "</DataSource></SasSource>");
      Directory.Delete(folder, true);
      Holds(built, new[] { "TB-Cars-cars", "Maker of the car", "Asking price" },
        new[] { "<para>2</para>", "<td>char(6)</td>", "<td>num</td>" },
        new[] { "<h3>Row Count</h3><p>2</p>", "<td>char(6)</td>", "<td>num</td>" });
    }
  }
}
