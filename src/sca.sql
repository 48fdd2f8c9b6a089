CREATE DATABASE sca;
USE sca;
CREATE TABLE padrao (versao VARCHAR(20) NOT NULL);
INSERT INTO padrao VALUES ('4.0.14');
-- diasemana: 1 = domingo a 7 = sábado
CREATE TABLE bloqueio_horario (diasemana INT NOT NULL, horaInicio TIME NOT NULL, horafinal TIME NOT NULL);
CREATE TABLE bloqueio_janela (titulo VARCHAR(255) NOT NULL);
