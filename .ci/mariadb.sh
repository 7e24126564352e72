#!/usr/bin/env bash
# Starts MariaDB on 127.0.0.1 when it is not running, and creates the test database and user.
set -e
if ! mysqladmin --protocol=socket -uroot status >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
  (mysqld_safe --user=mysql --bind-address=127.0.0.1 --port=3306 >/dev/null 2>&1 &)
  for i in $(seq 1 60); do
    mysqladmin --protocol=socket -uroot status >/dev/null 2>&1 && break
    sleep 1
  done
fi
mysql --protocol=socket -uroot <<'SQL'
CREATE DATABASE IF NOT EXISTS ndotest CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'ndo'@'127.0.0.1' IDENTIFIED BY 'ndo';
CREATE USER IF NOT EXISTS 'ndo'@'localhost' IDENTIFIED BY 'ndo';
GRANT ALL PRIVILEGES ON ndotest.* TO 'ndo'@'127.0.0.1';
GRANT ALL PRIVILEGES ON ndotest.* TO 'ndo'@'localhost';
FLUSH PRIVILEGES;
SQL
