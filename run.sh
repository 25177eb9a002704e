#!/usr/bin/env bash
# WelvaRa's commands.
#   bash run.sh check     installs what is missing, starts PostgreSQL, creates the database, builds and runs the tests
#   bash run.sh example   builds and runs the example (after check)
set -euo pipefail
cd "$(dirname "$0")"

conexao='Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=welvara;Uid=welvara;Pwd=welvara;'
export WELVARA_CONEXAO="${WELVARA_CONEXAO:-$conexao}"
export WELVARA_CERTIFICADOS="${WELVARA_CERTIFICADOS:-$PWD/obj/certificados}"

instalar() {
  local faltam=""
  for p in mono-complete libgdiplus unixodbc odbc-postgresql poppler-utils postgresql openssl; do
    dpkg -s "$p" >/dev/null 2>&1 || faltam="$faltam $p"
  done
  if [ -n "$faltam" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $faltam >/dev/null
  fi
}

banco() {
  local versao
  versao=$(ls /usr/lib/postgresql | sort -n | tail -1)
  pg_lsclusters -h | grep -q "^$versao " || pg_createcluster "$versao" main >/dev/null
  pg_ctlcluster "$versao" main start 2>/dev/null || pg_ctlcluster "$versao" main status >/dev/null
  runuser -u postgres -- psql -qtAc "select 1 from pg_roles where rolname = 'welvara'" | grep -q 1 \
    || runuser -u postgres -- psql -qc "create role welvara login password 'welvara'"
  runuser -u postgres -- dropdb --if-exists welvara
  runuser -u postgres -- createdb -O welvara welvara
  PGPASSWORD=welvara psql -q -h localhost -U welvara -d welvara -v ON_ERROR_STOP=1 -f src/Schema/welvara.sql
}

# An RSA key whose d fills 256 bytes and dp, dq and qinv 128: Mono's PFX export pads a shorter part with a zero byte, and Mono's own reader then drops the key.
chave() {
  until openssl genrsa -out "$1" 2048 2>/dev/null && openssl rsa -in "$1" -traditional 2>/dev/null | openssl asn1parse |
    awk -F: '/INTEGER/ { n++; l = length($NF) } n == 4 && l < 512 || n >= 7 && l < 256 { exit 1 }'; do :; done
}

# The emitter's A1 certificate for the tests and the example (a valid one and an expired one), in the legacy PFX that Mono reads.
certificados() {
  local d="$WELVARA_CERTIFICADOS"
  [ -f "$d/vencido.pfx" ] && return
  mkdir -p "$d" && cd "$d"
  chave emitente.pem
  openssl req -x509 -key emitente.pem -out emitente.crt -days 365 -subj "/CN=EMPRESA EXEMPLO LTDA:11222333000181" 2>/dev/null
  openssl pkcs12 -export -legacy -in emitente.crt -inkey emitente.pem -out emitente.pfx -passout pass:1234
  printf '[ca]\ndefault_ca=d\n[d]\ndatabase=index.txt\nnew_certs_dir=.\nserial=serial\ndefault_md=sha256\npolicy=p\n[p]\ncommonName=supplied\n' > ca.cnf
  : > index.txt; echo 01 > serial
  chave vencido.pem
  openssl req -new -key vencido.pem -out vencido.csr -subj "/CN=EMPRESA EXEMPLO LTDA:11222333000181" 2>/dev/null
  openssl ca -batch -selfsign -config ca.cnf -keyfile vencido.pem -in vencido.csr -startdate 20240101000000Z -enddate 20240201000000Z -out vencido.crt 2>/dev/null
  openssl pkcs12 -export -legacy -in vencido.crt -inkey vencido.pem -out vencido.pfx -passout pass:1234
  cd - >/dev/null
}

case "${1:-check}" in
  check)
    instalar; banco; certificados
    dotnet build WelvaRa.slnx -nologo -v q
    dotnet test tests/WelvaRa.Tests.csproj --no-build -nologo
    ;;
  example)
    certificados
    dotnet build example/Example.csproj -nologo -v q
    mono example/bin/Debug/net48/Example.exe
    ;;
  *) echo "usage: bash run.sh [check|example]"; exit 2 ;;
esac
