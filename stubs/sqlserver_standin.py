#!/usr/bin/python3
# Stands in for Microsoft SQL Server (2008, TDS 7.4) for SqlServerSource, which reads a schema through
# Mono's System.Data.SqlClient. No SQL Server runs on this machine (or on arm64 Linux at all), so this
# small TDS server on 127.0.0.1 answers each statement SqlServerSource sends (and the query of
# SqlConnection.GetSchema("ProcedureParameters")) from a PostgreSQL database read with psycopg2:
# the login's user, password and database are PostgreSQL's, so a wrong password or an unknown database
# fails as SQL Server fails (error 18456, 4060). The schema dbo stands for PostgreSQL's public, and
# COMMENT ON stands for the MS_Description extended property.
#
#   /usr/bin/python3 stubs/sqlserver_standin.py [port=1433] [pghost=127.0.0.1] [pgport=5432]
#
# The source's server setting is then "127.0.0.1,<port>".
import re, socket, struct, sys, threading
import psycopg2

PG = {}
NVARCHAR, INT, BIGINT, TINYINT = 'nvarchar', 'int', 'bigint', 'tinyint'


class SqlError(Exception):
  def __init__(self, number, message, klass=16):
    Exception.__init__(self, message)
    self.number, self.message, self.klass = number, message, klass


# ---- TDS encoding --------------------------------------------------------------------------------

def bvarchar(s):
  return bytes([len(s)]) + s.encode('utf-16-le')

def usvarchar(s):
  return struct.pack('<H', len(s)) + s.encode('utf-16-le')

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])

def envchange(kind, new, old=b''):
  body = bytes([kind]) + new + old
  return b'\xe3' + struct.pack('<H', len(body)) + body

def done(status=0, count=None, token=0xFD):
  if count is not None:
    status |= 0x10
  return bytes([token]) + struct.pack('<HHQ', status, 0xC1, count or 0)

def error(number, message, klass=16, state=1):
  body = (struct.pack('<iBB', number, state, klass) + usvarchar(message) + bvarchar('PGSTANDIN') +
          bvarchar('') + struct.pack('<i', 1))
  return b'\xaa' + struct.pack('<H', len(body)) + body

def typeinfo(t):
  if t == NVARCHAR:
    return b'\xe7' + struct.pack('<H', 8000) + COLLATION
  return b'\x26' + bytes([{INT: 4, BIGINT: 8, TINYINT: 1}[t]])

def value(t, v):
  if t == NVARCHAR:
    if v is None:
      return b'\xff\xff'
    b = str(v)[:4000].encode('utf-16-le')[:8000]
    return struct.pack('<H', len(b)) + b
  if v is None:
    return b'\x00'
  n = {INT: 4, BIGINT: 8, TINYINT: 1}[t]
  return bytes([n]) + int(v).to_bytes(n, 'little', signed=(t != TINYINT))

def colmetadata(cols):
  out = b'\x81' + struct.pack('<H', len(cols))
  for name, t in cols:
    out += struct.pack('<IH', 0, 0x0001) + typeinfo(t) + bvarchar(name)
  return out

def resultset(cols, rows):
  out = colmetadata(cols)
  for row in rows:
    out += b'\xd1' + b''.join(value(t, v) for (n, t), v in zip(cols, row))
  return out, len(rows)


# ---- statements ----------------------------------------------------------------------------------

def schema_of(name):
  return 'public' if name is None or name.lower() == 'dbo' else name

def split_name(qualified):
  schema, _, name = qualified.rpartition('.')
  return schema_of(schema or 'dbo'), name.strip('[]')

def sqltype(typname, typmod):
  """PostgreSQL type -> SQL Server data_type, character_maximum_length, numeric_precision, numeric_scale."""
  fixed = {'int4': ('int', 10), 'int8': ('bigint', 19), 'int2': ('smallint', 5), 'float8': ('float', 53),
           'float4': ('real', 24), 'money': ('money', 19)}
  if typname in fixed:
    name, prec = fixed[typname]
    return name, None, prec, 4 if name == 'money' else 0
  if typname == 'numeric':
    if typmod < 0:
      return 'numeric', None, 38, 0
    return 'numeric', None, min(((typmod - 4) >> 16) & 0xFFFF, 255), (typmod - 4) & 0xFFFF
  if typname in ('varchar', 'bpchar'):
    return ('varchar' if typname == 'varchar' else 'char'), (typmod - 4 if typmod >= 0 else -1), None, None
  other = {'text': ('text', 2147483647), 'bytea': ('varbinary', -1), 'bool': ('bit', None),
           'date': ('date', None), 'timestamp': ('datetime2', None), 'timestamptz': ('datetimeoffset', None),
           'time': ('time', None), 'uuid': ('uniqueidentifier', None), 'xml': ('xml', -1)}
  name, size = other.get(typname, (None, None))  # others: PostgreSQL's own name
  return name, size, None, None

COLUMNS = """SELECT c.relname, a.attname, pg_get_expr(d.adbin, d.adrelid), NOT a.attnotnull, t.typname, a.atttypmod,
  a.attidentity <> '', format_type(a.atttypid, NULL) FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid
  JOIN pg_namespace n ON n.oid = c.relnamespace JOIN pg_type t ON t.oid = a.atttypid
  LEFT JOIN pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum
  WHERE n.nspname = %s AND c.relkind IN ('r','p','v','m') AND a.attnum > 0 AND NOT a.attisdropped
  ORDER BY c.relname, a.attnum"""

def columns(db, p, identity):
  rows = []
  for table, col, default, nullable, typname, typmod, ident, formatted in db.query(COLUMNS, (schema_of(p['@schema']),)):
    if default is not None and default.startswith('nextval('):
      ident, default = True, None
    name, size, prec, scale = sqltype(typname, typmod)
    name = name or formatted
    rows.append([table, col, default, 'YES' if nullable else 'NO', name, size, prec, scale] +
                ([1 if ident else 0] if identity else []))
  cols = [('table_name', NVARCHAR), ('column_name', NVARCHAR), ('column_default', NVARCHAR),
          ('is_nullable', NVARCHAR), ('data_type', NVARCHAR), ('character_maximum_length', INT),
          ('numeric_precision', TINYINT), ('numeric_scale', INT)]
  return [resultset(cols + ([('is_identity', INT)] if identity else []), rows)]

def tables(db, p, sql=None, text=None):
  return [resultset([('table_name', NVARCHAR)], tables_of(db, p))]

def rowcounts(db, p, sql=None, text=None):
  rows = []
  for (name,) in tables_of(db, p):
    try:
      rows.append((name, db.query('SELECT count(*) FROM %s.%s' % (db.ident(schema_of(p['@schema'])), db.ident(name)))[0][0]))
    except psycopg2.Error:  # a table the login may not read has no count
      rows.append((name, None))
  return [resultset([('table_name', NVARCHAR), ('rowcnt', BIGINT)], rows)]

def tables_of(db, p):
  return db.query("SELECT relname FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace "
                  "WHERE n.nspname = %s AND c.relkind IN ('r','p') ORDER BY relname", (schema_of(p['@schema']),))

EXTPROP = re.compile(r"fn_listextendedproperty\('ms_description', 'user', @schema, '(\w+)', (@\w+|null), (null|'column')")
KINDS = {'table': "('r','p')", 'view': "('v','m')"}

def descriptions(db, p, sql, text=None):
  level1, name, level2 = EXTPROP.search(sql).groups()
  schema = schema_of(p['@schema'])
  if level2 == "'column'":
    rows = db.query("SELECT 'COLUMN', a.attname, 'MS_Description', col_description(c.oid, a.attnum) "
                    "FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid JOIN pg_namespace n ON n.oid = c.relnamespace "
                    "WHERE n.nspname = %s AND c.relname = %s AND c.relkind IN " + KINDS[level1] + " AND a.attnum > 0 "
                    "AND NOT a.attisdropped AND col_description(c.oid, a.attnum) IS NOT NULL ORDER BY a.attnum",
                    (schema, p[name]))
  elif level1 in KINDS:
    rows = db.query("SELECT %s, c.relname, 'MS_Description', obj_description(c.oid, 'pg_class') FROM pg_class c "
                    "JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = %s AND c.relkind IN " + KINDS[level1] +
                    " AND obj_description(c.oid, 'pg_class') IS NOT NULL ORDER BY c.relname", (level1.upper(), schema))
  else:
    rows = db.query("SELECT %s, proname, 'MS_Description', obj_description(p.oid, 'pg_proc') FROM pg_proc p "
                    "JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname = %s AND p.prokind = %s "
                    "AND obj_description(p.oid, 'pg_proc') IS NOT NULL ORDER BY proname",
                    (level1.upper(), schema, 'p' if level1 == 'procedure' else 'f'))
  cols = [('objtype', NVARCHAR), ('objname', NVARCHAR), ('name', NVARCHAR), ('value', NVARCHAR)]
  return [resultset(cols, rows)]

def helptrigger(db, p, sql=None, text=None):
  schema, name = split_name(p.get('@table') or p['@view'])
  db.table = name  # PostgreSQL names triggers per table: sp_helptext of one answers this table's
  rows = []
  for tg, owner, kind in db.query("SELECT tg.tgname, pg_get_userbyid(c.relowner), tg.tgtype FROM pg_trigger tg "
                                  "JOIN pg_class c ON c.oid = tg.tgrelid JOIN pg_namespace n ON n.oid = c.relnamespace "
                                  "WHERE NOT tg.tgisinternal AND n.nspname = %s AND c.relname = %s ORDER BY tg.tgname",
                                  (schema, name)):
    insteadof = 1 if kind & 64 else 0
    rows.append((tg, owner, 1 if kind & 16 else 0, 1 if kind & 8 else 0, 1 if kind & 4 else 0,
                 0 if kind & 2 or insteadof else 1, insteadof, 'dbo' if schema == 'public' else schema))
  cols = [('trigger_name', NVARCHAR), ('trigger_owner', NVARCHAR), ('isupdate', INT), ('isdelete', INT),
          ('isinsert', INT), ('isafter', INT), ('isinsteadof', INT), ('trigger_schema', NVARCHAR)]
  return [resultset(cols, rows)]

def helptext(db, p, sql=None, text=None):
  schema, name = split_name(p['@objname'])
  found = db.query("SELECT pg_get_triggerdef(tg.oid, true) || E';\\n' || pg_get_functiondef(tg.tgfoid) FROM pg_trigger tg "
                   "JOIN pg_class c ON c.oid = tg.tgrelid JOIN pg_namespace n ON n.oid = c.relnamespace "
                   "WHERE n.nspname = %s AND tg.tgname = %s ORDER BY c.relname IS DISTINCT FROM %s",
                   (schema, name, getattr(db, 'table', None))) or \
      db.query("SELECT 'CREATE VIEW ' || quote_ident(c.relname) || E' AS\\n' || pg_get_viewdef(c.oid, true) FROM pg_class c "
               "JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = %s AND c.relname = %s "
               "AND c.relkind IN ('v','m')", (schema, name)) or \
      db.query("SELECT pg_get_functiondef(p.oid) FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace "
               "WHERE n.nspname = %s AND p.proname = %s AND p.prokind IN ('f','p') ORDER BY p.oid LIMIT 1", (schema, name))
  if not found:
    raise SqlError(15009, "The object '%s' does not exist in database '%s' or is invalid for this operation."
                   % (p['@objname'], db.database))
  lines = [(line,) for line in found[0][0].splitlines(True)]
  return [resultset([('Text', NVARCHAR)], lines)]

def helpindex(db, p, sql=None, text=None):
  schema, name = split_name(p['@table'])
  rows = []
  for index, clustered, unique, primary, keys in db.query(
      "SELECT i.relname, x.indisclustered, x.indisunique, x.indisprimary, (SELECT string_agg(coalesce((SELECT attname FROM "
      "pg_attribute WHERE attrelid = x.indrelid AND attnum = x.indkey[k - 1]), pg_get_indexdef(x.indexrelid, k, true))"
      " || CASE WHEN x.indoption[k - 1] & 1 = 1 THEN '(-)' ELSE '' END, ', ' ORDER BY k) FROM generate_series(1, x.indnkeyatts) k) "
      "FROM pg_index x JOIN pg_class i ON i.oid = x.indexrelid JOIN pg_class c ON c.oid = x.indrelid "
      "JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = %s AND c.relname = %s ORDER BY i.relname",
      (schema, name)):
    words = ['clustered' if clustered else 'nonclustered'] + (['unique'] if unique else []) + (['primary key'] if primary else [])
    rows.append((index, ', '.join(words) + ' located on PRIMARY', keys))
  cols = [('index_name', NVARCHAR), ('index_description', NVARCHAR), ('index_keys', NVARCHAR)]
  return [resultset(cols, rows)]

def primarykeys(db, p, sql=None, text=None):
  rows = db.query("SELECT c.relname, a.attname FROM pg_constraint k JOIN pg_class c ON c.oid = k.conrelid "
                  "JOIN pg_namespace n ON n.oid = k.connamespace CROSS JOIN LATERAL unnest(k.conkey) WITH ORDINALITY u(attnum, ord) "
                  "JOIN pg_attribute a ON a.attrelid = k.conrelid AND a.attnum = u.attnum "
                  "WHERE k.contype = 'p' AND n.nspname = %s ORDER BY c.relname, u.ord", (schema_of(p['@schema']),))
  return [resultset([('TABLE_NAME', NVARCHAR), ('COLUMN_NAME', NVARCHAR)], rows)]

def foreignkeys(db, p, sql=None, text=None):
  rows = db.query("SELECT c.relname, a.attname, pc.relname, pa.attname FROM pg_constraint k JOIN pg_class c ON c.oid = k.conrelid "
                  "JOIN pg_class pc ON pc.oid = k.confrelid JOIN pg_namespace n ON n.oid = k.connamespace "
                  "CROSS JOIN LATERAL unnest(k.conkey, k.confkey) u(fk, pk) "
                  "JOIN pg_attribute a ON a.attrelid = k.conrelid AND a.attnum = u.fk "
                  "JOIN pg_attribute pa ON pa.attrelid = k.confrelid AND pa.attnum = u.pk "
                  "WHERE k.contype = 'f' AND n.nspname = %s ORDER BY k.conname", (schema_of(p['@schema']),))
  cols = [('FOREIGN_TABLE_NAME', NVARCHAR), ('FOREIGN_COLUMN_NAME', NVARCHAR), ('PRIMARY_TABLE_NAME', NVARCHAR),
          ('PRIMARY_COLUMN_NAME', NVARCHAR)]
  return [resultset(cols, rows)]

def checks(db, p, sql=None, text=None):
  rows = db.query("SELECT c.relname, k.conname, pg_get_expr(k.conbin, k.conrelid) FROM pg_constraint k "
                  "JOIN pg_class c ON c.oid = k.conrelid JOIN pg_namespace n ON n.oid = k.connamespace "
                  "WHERE k.contype = 'c' AND n.nspname = %s ORDER BY c.relname, k.conname", (schema_of(p['@schema']),))
  return [resultset([('TABLE_NAME', NVARCHAR), ('CONSTRAINT_NAME', NVARCHAR), ('CHECK_CLAUSE', NVARCHAR)], rows)]

VIEWS = ("SELECT c.relname, 'CREATE VIEW ' || quote_ident(c.relname) || E' AS\\n' || rtrim(pg_get_viewdef(c.oid, true), ';'), c.oid "
         "FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = %s AND c.relkind IN ('v','m') "
         "ORDER BY c.relname")

def views(db, p, sql=None, text=None):
  rows = [(name, text) for name, text, oid in db.query(VIEWS, (schema_of(p['@schema']),))]
  return [resultset([('table_name', NVARCHAR), ('view_definition', NVARCHAR)], rows)]

def viewtables(db, p, sql=None, text=None):
  rows = db.query("SELECT DISTINCT current_database(), vn.nspname, v.relname, current_database(), tn.nspname, t.relname "
                  "FROM pg_depend d JOIN pg_rewrite r ON r.oid = d.objid JOIN pg_class v ON v.oid = r.ev_class "
                  "JOIN pg_namespace vn ON vn.oid = v.relnamespace JOIN pg_class t ON t.oid = d.refobjid "
                  "JOIN pg_namespace tn ON tn.oid = t.relnamespace WHERE d.classid = 'pg_rewrite'::regclass "
                  "AND d.refclassid = 'pg_class'::regclass AND t.oid <> v.oid AND v.relname = %s ORDER BY t.relname",
                  (p['@view'],))
  rows = [tuple('dbo' if v == 'public' and i in (1, 4) else v for i, v in enumerate(row)) for row in rows]
  cols = [(n, NVARCHAR) for n in ('VIEW_CATALOG', 'VIEW_SCHEMA', 'VIEW_NAME', 'TABLE_CATALOG', 'TABLE_SCHEMA', 'TABLE_NAME')]
  return [resultset(cols, rows)]

def routines(db, p, sql, text=None):
  kind = 'p' if "routine_type = 'procedure'" in sql else 'f'
  rows = db.query("SELECT DISTINCT ON (p.proname) p.proname, pg_get_functiondef(p.oid), %s FROM pg_proc p "
                  "JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname = %s AND p.prokind = %s "
                  "AND p.prorettype <> 'trigger'::regtype AND NOT EXISTS (SELECT 1 FROM pg_depend d WHERE d.objid = p.oid "
                  "AND d.deptype = 'e') ORDER BY p.proname, p.oid",
                  ('PROCEDURE' if kind == 'p' else 'FUNCTION', schema_of(p['@schema']), kind))
  cols = [('ROUTINE_NAME', NVARCHAR), ('ROUTINE_DEFINITION', NVARCHAR), ('ROUTINE_TYPE', NVARCHAR)]
  return [resultset(cols, rows)]

def parameters(db, p, sql=None, text=None):
  schema, name = schema_of(p.get('@owner')), p.get('@name')
  found = db.query("SELECT p.proargnames, p.proargmodes, coalesce(p.proallargtypes, p.proargtypes::oid[]), p.prorettype, "
                   "p.prokind FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace "
                   "WHERE n.nspname = %s AND p.proname = %s ORDER BY p.oid LIMIT 1", (schema, name))
  rows = []
  if found:
    names, modes, types, rettype, kind = found[0]
    typenames = dict(db.query('SELECT oid, typname FROM pg_type WHERE oid = ANY(%s)', (list(types) + [rettype],)))
    modes = modes or ['i'] * len(types)
    position = 0
    for i, (mode, oid) in enumerate(zip(modes, types)):
      if mode == 't':
        continue
      position += 1
      pname = '@' + (names[i] if names and names[i] else 'p%d' % position)
      rows.append((position, {'i': 'IN', 'v': 'IN', 'o': 'OUT', 'b': 'INOUT'}[mode], 'NO', pname, (sqltype(typenames[oid], -1)[0] or typenames[oid])))
    if kind == 'f' and not set(modes) & set('ob'):
      rettype = 'table' if 't' in modes else (sqltype(typenames[rettype], -1)[0] or typenames[rettype])
      rows.insert(0, (0, 'OUT', 'YES', '', rettype))
  cols = [('SPECIFIC_CATALOG', NVARCHAR), ('SPECIFIC_SCHEMA', NVARCHAR), ('SPECIFIC_NAME', NVARCHAR),
          ('ORDINAL_POSITION', INT), ('PARAMETER_MODE', NVARCHAR), ('IS_RESULT', NVARCHAR), ('AS_LOCATOR', NVARCHAR),
          ('PARAMETER_NAME', NVARCHAR), ('DATA_TYPE', NVARCHAR)]
  rows = [(db.database, p.get('@owner'), name, pos, mode, result, 'NO', pname, dtype) for pos, mode, result, pname, dtype in rows]
  return [resultset(cols, rows)]

def schemas(db, p, sql=None, text=None):
  rows = db.query("SELECT DISTINCT CASE n.nspname WHEN 'public' THEN 'dbo' ELSE n.nspname END AS name FROM pg_namespace n "
                  "WHERE n.nspname NOT IN ('pg_catalog', 'information_schema') AND n.nspname NOT LIKE 'pg\\_%%' AND "
                  "(EXISTS (SELECT 1 FROM pg_class c WHERE c.relnamespace = n.oid AND c.relkind IN ('r','p','v','m')) OR "
                  "EXISTS (SELECT 1 FROM pg_proc f WHERE f.pronamespace = n.oid)) ORDER BY name")
  return [resultset([('name', NVARCHAR)], rows)]

def fmtonly(db, p, sql, text):
  """SET FMTONLY ON with browse mode: the view's SELECT; its columns, and the base table and column of each."""
  select = re.sub(r'(?i)\bset (fmtonly|no_browsetable) (on|off);', '', text).strip().rstrip(';')
  for name, definition, oid in db.query(VIEWS, ('public',)) + [v for s in db.schemas() for v in db.query(VIEWS, (s,))]:
    if ' '.join(definition.split(' AS\n', 1)[1].split()).rstrip(';') == ' '.join(select.split()):
      break
  else:
    raise SqlError(208, "Invalid object name.")
  action = db.query('SELECT ev_action::text FROM pg_rewrite WHERE ev_class = %s', (oid,))[0][0]
  base = {}
  for resno, tbl, col in re.findall(r':resno (\d+) :resname (?:\\.|[^\s\\])+ :ressortgroupref \d+ :resorigtbl (\d+) :resorigcol (\d+)', action):
    base[int(resno)] = (int(tbl), int(col))
  cols = db.query('SELECT attnum, attname FROM pg_attribute WHERE attrelid = %s AND attnum > 0 AND NOT attisdropped '
                  'ORDER BY attnum', (oid,))
  tables, colinfo = [], b''
  for k, (attnum, attname) in enumerate(cols, 1):
    tbl, col = base.get(attnum, (0, 0))
    found = tbl and db.query('SELECT c.relname, a.attname FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid '
                             'WHERE a.attrelid = %s AND a.attnum = %s', (tbl, col))
    if found:
      table, column = found[0]
      if table not in tables:
        tables.append(table)
      colinfo += bytes([k, tables.index(table) + 1, 0x20]) + bvarchar(column)
    else:
      colinfo += bytes([k, 0, 0x04])
  cols = [(attname, NVARCHAR) for attnum, attname in cols]
  tabname = b''.join(b'\x01' + usvarchar(t) for t in tables)
  out = colmetadata(cols) + b'\xa4' + struct.pack('<H', len(tabname)) + tabname + b'\xa5' + struct.pack('<H', len(colinfo)) + colinfo
  return [(out, None)]

STATEMENTS = [
  ('from information_schema.tables', tables),
  ('from sysindexes', rowcounts),
  ('is_identity from information_schema.columns', lambda db, p, sql, text: columns(db, p, True)),
  ('from information_schema.columns', lambda db, p, sql, text: columns(db, p, False)),
  ('fn_listextendedproperty', descriptions),
  ('exec sp_helptrigger', helptrigger),
  ('exec sp_helptext', helptext),
  ('exec sp_helpindex', helpindex),
  ("constraint_type = 'primary key'", primarykeys),
  ('information_schema.referential_constraints', foreignkeys),
  ('information_schema.check_constraints', checks),
  ('from information_schema.views', views),
  ('information_schema.view_table_usage', viewtables),
  ('information_schema.routines', routines),
  ('information_schema.parameters', parameters),
  ('select distinct schema_name(o.uid)', schemas),
  ('set fmtonly on', fmtonly),
]

def answer(db, text, params):
  sql = ' '.join(text.lower().split())
  for key, handler in STATEMENTS:
    if key in sql:
      return handler(db, params, sql, text)
  raise SqlError(102, "Incorrect syntax near '%s'." % text[:40], 15)


# ---- the session ---------------------------------------------------------------------------------

class Database:
  def __init__(self, user, password, database):
    self.database = database
    self.cnn = psycopg2.connect(host=PG['host'], port=PG['port'], user=user, password=password, dbname=database)
    self.cnn.autocommit = True

  def query(self, sql, args=None):
    with self.cnn.cursor() as cur:
      cur.execute(sql, args)
      return [tuple(r) for r in cur.fetchall()]

  def ident(self, name):
    return '"' + name.replace('"', '""') + '"'

  def schemas(self):
    return [r[0] for r in self.query("SELECT nspname FROM pg_namespace WHERE nspname NOT IN ('public', 'information_schema') "
                                     "AND nspname NOT LIKE 'pg\\_%%'")]


class Session:
  def __init__(self, sock):
    self.sock, self.db, self.packet_id = sock, None, 1

  def recv_exact(self, n):
    data = b''
    while len(data) < n:
      chunk = self.sock.recv(n - len(data))
      if not chunk:
        raise EOFError()
      data += chunk
    return data

  def read_message(self):
    kind, payload = None, b''
    while True:
      kind, status, length = struct.unpack('>BBH', self.recv_exact(8)[:4])
      payload += self.recv_exact(length - 8)
      if status & 0x01:
        return kind, payload

  def send(self, payload, kind=0x04):
    size = 4096 - 8
    chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b'']
    for i, chunk in enumerate(chunks):
      last = i == len(chunks) - 1
      self.sock.sendall(struct.pack('>BBHHBB', kind, 1 if last else 0, len(chunk) + 8, 51, self.packet_id, 0) + chunk)
      self.packet_id = (self.packet_id + 1) % 256

  def prelogin(self):
    options = [(0x00, bytes([10, 0, 0x06, 0x40, 0, 0])), (0x01, b'\x02'), (0x02, b'\x00'), (0x03, b''), (0x04, b'\x00')]
    offset, head, body = 5 * len(options) + 1, b'', b''
    for token, data in options:
      head += struct.pack('>BHH', token, offset + len(body), len(data))
      body += data
    self.send(head + b'\xff' + body)

  def login(self, payload):
    def field(pos):
      off, n = struct.unpack_from('<HH', payload, pos)
      return payload[off:off + 2 * n]
    user = field(40).decode('utf-16-le')
    password = bytes((((b ^ 0xA5) << 4) & 0xF0) | ((b ^ 0xA5) >> 4) for b in field(44)).decode('utf-16-le')
    database = field(68).decode('utf-16-le') or user
    try:
      self.db = Database(user, password, database)
    except psycopg2.OperationalError as e:
      out = b''
      if 'does not exist' in str(e) and 'database' in str(e):
        out += error(4060, 'Cannot open database "%s" requested by the login. The login failed.' % database, 11)
      out += error(18456, "Login failed for user '%s'." % user, 14)
      self.send(out + done(0x02))
      return False
    ack = b'\x01' + bytes([0x74, 0, 0, 0x04]) + bvarchar('Microsoft SQL Server') + bytes([10, 0, 0x06, 0x40])
    out = (envchange(1, bvarchar(database), bvarchar('master')) + envchange(7, bytes([5]) + COLLATION, b'\x00') +
           envchange(4, bvarchar('4096'), bvarchar('4096')) + b'\xad' + struct.pack('<H', len(ack)) + ack + done())
    self.send(out)
    return True

  def rpc(self, payload):
    pos = struct.unpack_from('<I', payload, 0)[0]
    n = struct.unpack_from('<H', payload, pos)[0]
    pos += 2 + (2 if n == 0xFFFF else 2 * n) + 2
    params = []
    while pos < len(payload):
      n = payload[pos]
      name = payload[pos + 1:pos + 1 + 2 * n].decode('utf-16-le').lower()
      pos += 1 + 2 * n + 1
      kind = payload[pos]
      pos += 1
      if kind in (0xE7, 0xA7, 0xEF, 0xAF):
        maxlen = struct.unpack_from('<H', payload, pos)[0]
        pos += 2 + 5
        if maxlen == 0xFFFF:
          total = struct.unpack_from('<Q', payload, pos)[0]
          pos += 8
          data = b''
          while total != 0xFFFFFFFFFFFFFFFF:
            chunk = struct.unpack_from('<I', payload, pos)[0]
            pos += 4
            if chunk == 0:
              break
            data += payload[pos:pos + chunk]
            pos += chunk
          v = None if total == 0xFFFFFFFFFFFFFFFF else data
        else:
          size = struct.unpack_from('<H', payload, pos)[0]
          pos += 2
          v = None if size == 0xFFFF else payload[pos:pos + size]
          pos += 0 if size == 0xFFFF else size
        if v is not None:
          v = v.decode('utf-16-le' if kind in (0xE7, 0xEF) else 'latin-1')
      elif kind == 0x63:
        pos += 4 + 5
        size = struct.unpack_from('<i', payload, pos)[0]
        pos += 4
        v = None if size < 0 else payload[pos:pos + size].decode('utf-16-le')
        pos += max(size, 0)
      elif kind == 0x26:
        pos += 1
        size = payload[pos]
        v = int.from_bytes(payload[pos + 1:pos + 1 + size], 'little', signed=True) if size else None
        pos += 1 + size
      else:
        raise SqlError(8016, 'Unsupported parameter type 0x%02x.' % kind)
      params.append((name, v))
    text = params[0][1]
    return text, dict(params[2:])

  def run(self, text, params, rpc):
    try:
      out = b''
      for data, count in answer(self.db, text, params):
        out += data + (done(0x01, count, 0xFF if rpc else 0xFD) if count is not None else b'')
      self.send(out + (b'\x79' + struct.pack('<i', 0) + done(0, None, 0xFE) if rpc else done()))
    except SqlError as e:
      self.send(error(e.number, e.message, e.klass) + (done(0x02, None, 0xFE) if rpc else done(0x02)))
    except Exception as e:
      self.send(error(50000, str(e).strip(), 16) + (done(0x02, None, 0xFE) if rpc else done(0x02)))

  def serve(self):
    try:
      while True:
        kind, payload = self.read_message()
        if kind == 0x12:
          self.prelogin()
        elif kind == 0x10:
          if not self.login(payload):
            break
        elif kind == 0x01:
          text = payload[struct.unpack_from('<I', payload, 0)[0]:].decode('utf-16-le')
          self.run(text, {}, False)
        elif kind == 0x03:
          try:
            text, params = self.rpc(payload)
          except Exception as e:
            self.send(error(getattr(e, 'number', 8016), str(e), 16) + done(0x02, None, 0xFE))
            continue
          self.run(text, params, True)
        elif kind == 0x06:
          self.send(done(0x20))
    except (EOFError, ConnectionError):
      pass
    finally:
      if self.db:
        self.db.cnn.close()
      self.sock.close()


def main():
  port = int(sys.argv[1]) if len(sys.argv) > 1 else 1433
  PG['host'] = sys.argv[2] if len(sys.argv) > 2 else '127.0.0.1'
  PG['port'] = int(sys.argv[3]) if len(sys.argv) > 3 else 5432
  server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
  server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
  server.bind(('127.0.0.1', port))
  server.listen(8)
  print('listening on 127.0.0.1,%d' % port, flush=True)
  while True:
    sock, _ = server.accept()
    threading.Thread(target=Session(sock).serve, daemon=True).start()


if __name__ == '__main__':
  main()
