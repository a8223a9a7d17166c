using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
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

    static void Sh(string program, params string[] args)
    {
      var result = Run.ToEnd(Run.Start(program, args), 60);
      Assert.True(result.Item1 == 0, program + ": " + result.Item3);
    }

    static SqlServerSource LoadSqlServer(string password, string database)
    {
      var psql = new[] { "-u", "postgres", "--", "psql", "-q", "-v", "ON_ERROR_STOP=1", "-c" };
      Sh("runuser", psql.Concat(new[] { "DROP DATABASE IF EXISTS twhost WITH (FORCE)" }).ToArray());
      Sh("runuser", psql.Concat(new[] { "DROP ROLE IF EXISTS twhost" }).ToArray());
      Sh("runuser", psql.Concat(new[] { "CREATE ROLE twhost LOGIN PASSWORD 'tw-secret'" }).ToArray());
      Sh("runuser", psql.Concat(new[] { "CREATE DATABASE twhost OWNER twhost" }).ToArray());
      Sh("psql", "-q", "-v", "ON_ERROR_STOP=1", "postgresql://twhost:tw-secret@127.0.0.1/twhost", "-c", Database);

      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      using (var server = Run.Start("/usr/bin/python3", Path.Combine(Run.Root, "stubs", "sqlserver_standin.py"), port.ToString()))
      {
        try
        {
          server.StandardOutput.ReadLine(); // "listening on ..."
          var source = new SqlServerSource("Shop")
          {
            ServerName = "127.0.0.1," + port, DatabaseName = database, IntegratedSecurity = false,
            UserName = "twhost", Password = password
          };
          source.Load(null);
          return source;
        }
        finally { server.Kill(); }
      }
    }

    [Fact]
    public void SqlServerSourceLoadsSchemaFromStandIn()
    {
      var source = LoadSqlServer("tw-secret", "twhost");

      var customer = source.Tables.Single(t => t.Name == "customer");
      var orders = source.Tables.Single(t => t.Name == "orders");
      Assert.Equal("People who buy.", customer.Description.Nodes[0].InnerText);
      Assert.Equal(2, customer.RecordCount);
      Assert.Equal("Full name.", customer.Columns.Single(c => c.Name == "name").Description.Nodes[0].InnerText);
      Assert.Equal("varchar(40)", DatabaseReferenceContent.FormatColumnType(customer.Columns[1]));
      Assert.Equal("IDENTITY", orders.Columns[0].OtherType);
      Assert.True(customer.Columns[0].PrimaryKey);
      Assert.Contains(orders.Relationships, r => r.PrimaryTable == "customer" && r.ForeignColumn == "customer_id");
      Assert.Equal("customer_credit_check", customer.Constraints.Single().Name);
      Assert.Equal(new[] { "placed(-)", "customer_id" }, orders.Indexes.Single(i => i.Name == "ix_orders_placed").Columns);
      Assert.Contains("EXECUTE FUNCTION touch()", orders.Triggers.Single().Definition);

      var view = source.Views.Single();
      Assert.Equal("Customers who ordered.", view.Description.Nodes[0].InnerText);
      Assert.Equal(new[] { "customer", "orders" }, view.Tables);
      Assert.Equal("name", view.Columns.Single(c => c.Name == "cname").BaseColumn);

      var function = source.Functions.Single();
      Assert.Equal("Orders of a customer.", function.Description.Nodes[0].InnerText);
      Assert.Equal("@cust", function.Parameters.Single().Name);
      Assert.Equal("int", function.ReturnValue.NativeType);
      Assert.Equal(new[] { ParameterDirection.Input, ParameterDirection.InputOutput },
                   source.Procedures.Single().Parameters.Select(p => p.Direction).ToArray());
    }

    [Fact]
    public void SqlServerSourceFailsOnWrongPasswordAndUnknownDatabase()
    {
      var e = Assert.Throws<DataException>(() => LoadSqlServer("wrong", "twhost"));
      Assert.Equal("Connection failed.", e.Message);
      Assert.Equal(18456, ((SqlException)e.InnerException).Number);

      e = Assert.Throws<DataException>(() => LoadSqlServer("tw-secret", "nosuch"));
      Assert.Equal("Connection failed.", e.Message);
      Assert.Equal(4060, ((SqlException)e.InnerException).Number);
    }

    [Fact]
    public void OracleSourceFailsWithoutOracleClient()
    {
      var source = new OracleSource { DataSource = "127.0.0.1/XE", UserName = "scott", Password = "tiger" };
      Assert.Equal("Connection failed.", Assert.Throws<DataException>(() => source.Load(null)).Message);
    }

    [Fact]
    public void SasSourceLoadsDataSets()
    {
      string folder = Path.Combine(Path.GetTempPath(), "tw-sas-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      var source = new SasSource { DataSource = folder };
      Assert.Equal("Connection failed.", Assert.Throws<DataException>(() => source.Load(null)).Message);

      File.WriteAllText(Path.Combine(folder, "cars.csv"), "make,price\nVolvo,25000.5\nFiat,12000\n");
      File.WriteAllText(Path.Combine(folder, "cars.json"), @"{""type"": ""STATA"", ""variables"": [
        {""type"": ""STRING"", ""name"": ""make"", ""label"": ""Maker of the car""},
        {""type"": ""NUMERIC"", ""name"": ""price"", ""label"": ""Asking price""}]}");
      Sh("readstat", Path.Combine(folder, "cars.csv"), Path.Combine(folder, "cars.json"), Path.Combine(folder, "cars.dta"));
      Sh("readstat", Path.Combine(folder, "cars.dta"), Path.Combine(folder, "cars.sas7bdat"));
      source.Load(null);

      var table = source.Tables.Single();
      Assert.Equal("cars", table.Name);
      Assert.Equal(2, table.RecordCount);
      Assert.Equal(new[] { "char", "num" }, table.Columns.Select(c => c.NativeType));
      Assert.Equal("Maker of the car", table.Columns[0].Description.Nodes[0].InnerText);
      Directory.Delete(folder, true);
    }
  }
}
