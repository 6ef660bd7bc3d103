/*
 * Turns a DbTrzbaFilter into a Firebird SQL WHERE clause and its matching command parameters. Each
 * set field adds one condition, and the conditions are joined with AND. CreateSqlParameters
 * applies the same tests in the same order, so it must be called with the same filter for every
 * @name in the clause to get a value. When the start and end dates are equal, the two date bounds
 * collapse into one exact-match condition.
 */
using ETrzbyServer.Persistence;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Text;

namespace ETrzbyFirebirdPersistor
{
  internal class DbTrzbaFilterHelper
  {
    /// <summary>
    /// Used only for constructor chaining, so any instance must come through the public
    /// constructor, which rejects a null filter.
    /// </summary>
    private DbTrzbaFilterHelper() { }

    public DbTrzbaFilterHelper(DbTrzbaFilter filter)
        : this()
    {
      if (filter == null)
        throw new ArgumentNullException("filter");

      Filter = filter;
    }

    public DbTrzbaFilter Filter { get; private set; }

    public string CreateWhereClause()
    {
      if (Filter == null)
        throw new ArgumentNullException("filter");

      // Before each condition, the builder's length decides whether AND is needed, so only the
      // first condition written has no prefix. AppendLine puts each condition on its own line.
      var sb = new StringBuilder();
      if (Filter.GUID.HasValue)
        sb.AppendLine("GUID=@GUID");
      if (!String.IsNullOrEmpty(Filter.eic_popl))
      {
        if (sb.Length > 0)
          sb.Append("AND ");

        sb.AppendLine("eic_popl=@eic_popl");
      }
      if (Filter.id_jednotky.HasValue)
      {
        if (sb.Length > 0)
          sb.Append("AND ");

        sb.AppendLine("id_jednotky=@id_jednotky");
      }
      if (!String.IsNullOrEmpty(Filter.id_pokl))
      {
        if (sb.Length > 0)
          sb.Append("AND ");

        sb.AppendLine("id_pokl=@id_pokl");
      }
      if (!String.IsNullOrEmpty(Filter.porad_cis))
      {
        if (sb.Length > 0)
          sb.Append("AND ");

        sb.AppendLine("porad_cis=@porad_cis");
      }
      // For example, from = to = 2024-01-05 gives "dat_trzby=@dat_trzby_od". A from date of 01-05
      // and a to date of 01-06 give a half-open range: the start is inclusive and the end is
      // exclusive.
      if (Filter.dat_trzby_od.HasValue && Filter.dat_trzby_do.HasValue && Filter.dat_trzby_od.Value == Filter.dat_trzby_do.Value)
      {
        if (sb.Length > 0)
          sb.Append("AND ");

        sb.AppendLine("dat_trzby=@dat_trzby_od");
      }
      else
      {
        if (Filter.dat_trzby_od.HasValue)
        {
          if (sb.Length > 0)
            sb.Append("AND ");

          sb.AppendLine("dat_trzby>=@dat_trzby_od");
        }
        if (Filter.dat_trzby_do.HasValue)
        {
          if (sb.Length > 0)
            sb.Append("AND ");

          sb.AppendLine("dat_trzby<@dat_trzby_do");
        }
      }
      if (!String.IsNullOrEmpty(Filter.pok))
      {
        if (sb.Length > 0)
          sb.Append("AND ");

        sb.AppendLine("pok=@pok");
      }
      if (!String.IsNullOrEmpty(Filter.AuthUser))
      {
        if (sb.Length > 0)
          sb.Append("AND ");

        sb.AppendLine("AuthUser=@AuthUser");
      }
      if (Filter.Closed.HasValue)
      {
        if (sb.Length > 0)
          sb.Append("AND ");

        sb.AppendLine("Closed=@Closed");
      }
      if (Filter.Suspended.HasValue)
      {
        if (sb.Length > 0)
          sb.Append("AND ");

        sb.AppendLine("Suspended=@Suspended");
      }

      // Returns null rather than an empty string when no field is set, so callers must check
      // before concatenating.
      if (sb.Length > 0)
        return ("WHERE " + sb.ToString());
      else
        return null;
    }

    /// <summary>
    /// Must mirror CreateWhereClause condition by condition. A field added to one method but not
    /// the other leaves an unbound parameter or an unused one.
    /// </summary>
    public void CreateSqlParameters(FbCommand cmd)
    {
      if (Filter == null)
        throw new ArgumentNullException("filter");

      if (Filter.GUID.HasValue)
        cmd.Parameters.AddWithValue("@GUID", Filter.GUID.Value);
      if (!String.IsNullOrEmpty(Filter.eic_popl))
        cmd.Parameters.AddWithValue("@eic_popl", Filter.eic_popl);
      if (Filter.id_jednotky.HasValue)
        cmd.Parameters.AddWithValue("@id_jednotky", Filter.id_jednotky);
      if (!String.IsNullOrEmpty(Filter.id_pokl))
        cmd.Parameters.AddWithValue("@id_pokl", Filter.id_pokl);
      if (!String.IsNullOrEmpty(Filter.porad_cis))
        cmd.Parameters.AddWithValue("@porad_cis", Filter.porad_cis);
      // Uses the same equality test as the clause, so in the exact-date case only @dat_trzby_od is
      // added and the clause never refers to @dat_trzby_do.
      if (Filter.dat_trzby_od.HasValue && Filter.dat_trzby_do.HasValue && Filter.dat_trzby_od.Value == Filter.dat_trzby_do.Value)
        cmd.Parameters.AddWithValue("@dat_trzby_od", Filter.dat_trzby_od.Value);
      else
      {
        if (Filter.dat_trzby_od.HasValue)
          cmd.Parameters.AddWithValue("@dat_trzby_od", Filter.dat_trzby_od.Value);
        if (Filter.dat_trzby_do.HasValue)
          cmd.Parameters.AddWithValue("@dat_trzby_do", Filter.dat_trzby_do.Value);
      }
      if (!String.IsNullOrEmpty(Filter.pok))
        cmd.Parameters.AddWithValue("@pok", Filter.pok);
      if (!String.IsNullOrEmpty(Filter.AuthUser))
        cmd.Parameters.AddWithValue("@AuthUser", Filter.AuthUser);
      if (Filter.Closed.HasValue)
        cmd.Parameters.AddWithValue("@Closed", Filter.Closed.Value);
      if (Filter.Suspended.HasValue)
        cmd.Parameters.AddWithValue("@Suspended", Filter.Suspended.Value);
    }
  }
}
