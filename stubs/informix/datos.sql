-- Bases de datos del sustituto de Informix: setup crea con este guion un fichero SQLite por base en datos/.
.open datos/sysmaster
CREATE TABLE sysdatabases (name VARCHAR(128));
INSERT INTO sysdatabases VALUES ('sysmaster'), ('stores_demo'), ('agenda');

.open datos/stores_demo
CREATE TABLE customer (customer_num INTEGER PRIMARY KEY, fname VARCHAR(15), lname VARCHAR(15), city VARCHAR(20));
INSERT INTO customer VALUES (101, 'Ana', 'Ruiz', 'Sevilla'), (102, 'Luis', 'Mora', 'Bilbao'), (103, 'Marta', 'Gil', 'Vigo');
CREATE TABLE orders (order_num INTEGER PRIMARY KEY, order_date DATE, customer_num INTEGER);
INSERT INTO orders VALUES (1001, '2026-03-02', 101), (1002, '2026-03-05', 103);
CREATE VIEW systables AS SELECT name AS tabname, 'T' AS tabtype, rowid + 99 AS tabid FROM sqlite_master WHERE type = 'table';

.open datos/agenda
CREATE TABLE contactos (id INTEGER PRIMARY KEY, nombre VARCHAR(30), telefono VARCHAR(15));
INSERT INTO contactos VALUES (1, 'Pedro Soto', '600111222'), (2, 'Lucia Vega', '600333444');
CREATE VIEW systables AS SELECT name AS tabname, 'T' AS tabtype, rowid + 99 AS tabid FROM sqlite_master WHERE type = 'table';
