#!/usr/bin/env bash
# Prepares PostgreSQL (role and database "parse") and runs the real parse-server on 127.0.0.1:1337/parse with the
# application id and client key that DataStore holds; the master key stays here. PhoneUser, the class that the app
# writes, is defined with the fields it saves and open to clients, as only the master key may create a class.
# Needs PostgreSQL's cluster started and `npm ci` run in this folder.
set -euo pipefail
cd "$(dirname "$0")"
as_postgres() { su postgres -c "$*"; }
as_postgres "createuser parse" 2> /dev/null || true
echo "ALTER ROLE parse PASSWORD :'password'" | as_postgres "psql -q -v password=parse"
as_postgres "createdb -O parse parse" 2> /dev/null || true
schema='{"definitions": [{"className": "PhoneUser",
  "fields": {"phoneUserId": {"type": "String"}, "isConnected": {"type": "Boolean"}, "isSubscribed": {"type": "Boolean"},
    "connectedWatch": {"type": "Pointer", "targetClass": "WatchUser"}},
  "classLevelPermissions": {"find": {"*": true}, "get": {"*": true}, "create": {"*": true}, "update": {"*": true}}}]}'
exec node_modules/.bin/parse-server --appId YOUR_PARSE_APPLICATION_ID --masterKey YOUR_PARSE_MASTER_KEY \
  --clientKey YOUR_PARSE_CLIENT_KEY --databaseURI postgres://parse:parse@127.0.0.1:5432/parse \
  --schema "$schema" --host 127.0.0.1 --port 1337 --mountPath /parse
