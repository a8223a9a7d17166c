/*
 * Database kinds, routine kinds and trigger timings. TriggerType.After has the same value, 1, as
 * AfterStatement, so the two compare equal.
 */
namespace Jaltetor.TechWriter.Database
{
    public enum DatabaseType
    {
        None = 0,
        SqlServer = 1,
        Access = 2,
        Oracle = 3,
        Sas = 4,
    }

    public enum ProcedureType
    {
        None = 0,
        Procedure = 1,
        Function = 2,
    }

    public enum TriggerType
    {
        AfterRow = 0,
        AfterStatement = 1,
        BeforeRow = 2,
        BeforeStatement = 3,
        InsteadOf = 4,
        // SQL Server's AFTER triggers fire once for each statement.
        After = AfterStatement,
    }
}
