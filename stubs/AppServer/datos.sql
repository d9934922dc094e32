CREATE TABLE usuarios (usuario TEXT PRIMARY KEY, clave TEXT NOT NULL);
INSERT INTO usuarios VALUES ('admin', 'kactus');
CREATE TABLE programas (codigo TEXT PRIMARY KEY, ruta TEXT NOT NULL);
INSERT INTO programas VALUES ('NM', 'C:\Kactus\Nomina.exe'), ('CT', 'C:\Kactus\Contabilidad.exe');
CREATE TABLE salidas (usuario TEXT, programa TEXT, fecha DATETIME);
CREATE TABLE rmt (numero INTEGER PRIMARY KEY, usuario TEXT, datos TEXT);
CREATE TABLE empleados (codigo INTEGER PRIMARY KEY, nombre TEXT NOT NULL, cargo TEXT);
INSERT INTO empleados VALUES (1, 'Ana Pérez', 'Analista'), (2, 'Luis Gómez', 'Contador'), (3, 'Marta Ruiz', 'Analista');
