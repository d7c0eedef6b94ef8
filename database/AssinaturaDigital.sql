-- AssinaturaDigital: tabelas, funções e procedures que o programa chama (SQL Server).
-- Criar o banco e rodar este script:
--   sqlcmd -S localhost -E -Q "CREATE DATABASE SOLROREL_ACAD"
--   sqlcmd -S localhost -E -d SOLROREL_ACAD -f 65001 -i database\AssinaturaDigital.sql

CREATE TABLE dbo.centros (
    centro INT NOT NULL PRIMARY KEY,
    centro_str_cidade NVARCHAR(60) NOT NULL
);
GO

CREATE TABLE dbo.cursos (
    curcod INT NOT NULL PRIMARY KEY,
    curnom NVARCHAR(100) NOT NULL
);
GO

CREATE TABLE dbo.situacoes (
    alusituac CHAR(2) NOT NULL PRIMARY KEY,
    desc_sit NVARCHAR(40) NOT NULL
);
GO

CREATE TABLE dbo.alunos (
    matricula VARCHAR(20) NOT NULL PRIMARY KEY,
    alunome NVARCHAR(100) NOT NULL,
    alusex INT NOT NULL DEFAULT 0,           -- 1: feminino
    alusituac CHAR(2) NOT NULL,              -- FR: formado
    alutipo_cod INT NOT NULL DEFAULT 0,      -- 47: ProUni
    centro INT NOT NULL REFERENCES dbo.centros (centro),
    curcod INT NOT NULL REFERENCES dbo.cursos (curcod),
    alucurric INT NOT NULL DEFAULT 0,
    formdescr NVARCHAR(60) NULL              -- forma de ingresso
);
GO

-- Períodos (turmas) do aluno em cada semestre
CREATE TABLE dbo.turmas_alunos (
    matricula VARCHAR(20) NOT NULL REFERENCES dbo.alunos (matricula),
    ano VARCHAR(4) NOT NULL,
    semestre CHAR(1) NOT NULL,
    turperiodo INT NOT NULL,
    PRIMARY KEY (matricula, ano, semestre, turperiodo)
);
GO

CREATE TABLE dbo.contratos (
    matricula VARCHAR(20) NOT NULL PRIMARY KEY REFERENCES dbo.alunos (matricula),
    vlr_contrato DECIMAL(10, 2) NOT NULL,
    vlr_matricula DECIMAL(10, 2) NOT NULL,
    vlr_mensalidade DECIMAL(10, 2) NOT NULL,
    qtdParcelas INT NOT NULL,
    fmoeda_chr_simbolo NVARCHAR(5) NOT NULL DEFAULT N'R$'
);
GO

CREATE TABLE dbo.disciplinas (
    discod VARCHAR(10) NOT NULL,
    curriculo INT NOT NULL,
    disnom NVARCHAR(100) NOT NULL,
    dissem INT NOT NULL,
    discre INT NOT NULL,
    PRIMARY KEY (discod, curriculo)
);
GO

CREATE TABLE dbo.historico (
    matricula VARCHAR(20) NOT NULL REFERENCES dbo.alunos (matricula),
    discod VARCHAR(10) NOT NULL,
    hisano VARCHAR(4) NOT NULL,
    hissem CHAR(1) NOT NULL,
    hisalr INT NOT NULL,                     -- carga horária
    notcod VARCHAR(5) NOT NULL,              -- menção
    hisfal INT NOT NULL DEFAULT 0,           -- faltas
    PRIMARY KEY (matricula, discod, hisano, hissem)
);
GO

-- Solicitações de documentos: 'Solicitado' até serem assinadas, então 'Liberado'
CREATE TABLE dbo.tbl_declaracao_matricula_historico (
    id_solicitacao INT IDENTITY(1, 1) NOT NULL PRIMARY KEY,
    matricula VARCHAR(20) NOT NULL REFERENCES dbo.alunos (matricula),
    ano VARCHAR(4) NOT NULL,
    semestre CHAR(1) NOT NULL,
    pais CHAR(1) NOT NULL DEFAULT '0',
    situacao VARCHAR(20) NOT NULL DEFAULT 'Solicitado',
    data_solicitacao DATETIME NOT NULL DEFAULT GETDATE(),
    observacao NVARCHAR(1000) NULL,
    observacao_resposta NVARCHAR(1000) NULL,
    observacao_declaracao NVARCHAR(1000) NULL,
    data_autorizacao DATETIME NULL,
    usuario_liberacao INT NULL
);
GO

CREATE TABLE dbo.tipo_documento (
    idTipoDocumento INT NOT NULL PRIMARY KEY,
    TipoDocumentoNome NVARCHAR(60) NOT NULL
);
GO

CREATE TABLE dbo.documentos_assinados (
    idDocumento INT IDENTITY(1, 1) NOT NULL PRIMARY KEY,
    codTokenDocumento VARCHAR(20) NOT NULL UNIQUE,
    fk_id_solicitacao INT NOT NULL REFERENCES dbo.tbl_declaracao_matricula_historico (id_solicitacao),
    idTipoDocumento INT NOT NULL REFERENCES dbo.tipo_documento (idTipoDocumento),
    nomeArquivo VARCHAR(200) NOT NULL,
    txtArquivo NVARCHAR(200) NOT NULL,
    dataAssinatura DATETIME NOT NULL DEFAULT GETDATE(),
    usuarioAssinado INT NOT NULL
);
GO

-- Um número de 0 a 999 por extenso
CREATE FUNCTION dbo.FUN_EXTENSO_CENTENA (@n INT)
RETURNS NVARCHAR(200)
AS
BEGIN
    DECLARE @r NVARCHAR(200) = N'', @d INT = @n % 100;
    IF @n = 100
        RETURN N'cem';
    IF @n >= 100
        SET @r = CHOOSE(@n / 100, N'cento', N'duzentos', N'trezentos', N'quatrocentos', N'quinhentos', N'seiscentos', N'setecentos', N'oitocentos', N'novecentos');
    IF @d > 0 AND @r <> N''
        SET @r = @r + N' e ';
    IF @d >= 20
        SET @r = @r + CHOOSE(@d / 10 - 1, N'vinte', N'trinta', N'quarenta', N'cinquenta', N'sessenta', N'setenta', N'oitenta', N'noventa')
                 + CASE WHEN @d % 10 > 0 THEN N' e ' ELSE N'' END;
    IF @d % 10 > 0 OR (@d > 0 AND @d < 20)
        SET @r = @r + CHOOSE(CASE WHEN @d < 20 THEN @d ELSE @d % 10 END, N'um', N'dois', N'três', N'quatro', N'cinco', N'seis', N'sete', N'oito', N'nove',
                 N'dez', N'onze', N'doze', N'treze', N'quatorze', N'quinze', N'dezesseis', N'dezessete', N'dezoito', N'dezenove');
    RETURN @r;
END
GO

-- Um valor em reais por extenso (até 999.999.999,99)
CREATE FUNCTION dbo.FUN_EXTENSO (@valor DECIMAL(12, 2))
RETURNS NVARCHAR(400)
AS
BEGIN
    DECLARE @inteiro INT = FLOOR(@valor);
    DECLARE @centavos INT = (@valor - @inteiro) * 100, @milhoes INT = @inteiro / 1000000,
            @milhares INT = @inteiro / 1000 % 1000, @unidades INT = @inteiro % 1000, @r NVARCHAR(400) = N'';
    IF @milhoes > 0
        SET @r = dbo.FUN_EXTENSO_CENTENA(@milhoes) + CASE WHEN @milhoes = 1 THEN N' milhão' ELSE N' milhões' END;
    IF @milhares > 0
        SET @r = @r + CASE WHEN @r <> N'' THEN N', ' ELSE N'' END
                 + CASE WHEN @milhares = 1 THEN N'' ELSE dbo.FUN_EXTENSO_CENTENA(@milhares) + N' ' END + N'mil';
    IF @unidades > 0
        SET @r = @r + CASE WHEN @r = N'' THEN N'' WHEN @unidades < 100 OR @unidades % 100 = 0 THEN N' e ' ELSE N' ' END
                 + dbo.FUN_EXTENSO_CENTENA(@unidades);
    IF @inteiro > 0
        SET @r = @r + CASE WHEN @inteiro = 1 THEN N' real' WHEN @milhares = 0 AND @unidades = 0 THEN N' de reais' ELSE N' reais' END;
    IF @centavos > 0
        SET @r = @r + CASE WHEN @r <> N'' THEN N' e ' ELSE N'' END
                 + dbo.FUN_EXTENSO_CENTENA(@centavos) + CASE WHEN @centavos = 1 THEN N' centavo' ELSE N' centavos' END;
    RETURN @r;
END
GO

-- Valores do contrato do aluno e os mesmos por extenso (Contrato.ContratoAluno)
CREATE FUNCTION dbo.FUN_FIN_CONTRATO_ALUNO (@matricula VARCHAR(20))
RETURNS TABLE
AS
RETURN
    SELECT c.vlr_contrato, dbo.FUN_EXTENSO(c.vlr_contrato) AS Extenso_Contrato,
           c.vlr_matricula AS VLR_MATRICULA, dbo.FUN_EXTENSO(c.vlr_matricula) AS Extenso_Matricula,
           c.vlr_mensalidade AS VLR_MENSALIDADE, dbo.FUN_EXTENSO(c.vlr_mensalidade) AS Extenso_Mensalidade,
           c.fmoeda_chr_simbolo, c.qtdParcelas
    FROM dbo.contratos c
    WHERE c.matricula = @matricula;
GO

-- 'Solicitado': solicitações do semestre ainda não assinadas; 'Liberado': documentos assinados,
-- de um tipo ou, com 0, de todos. Ano e semestre '0': todos os semestres.
CREATE PROCEDURE dbo.PRC_DECLARACAO_MATRICULA_LISTA_ALUNOS_SOLICITACAO
    @ano VARCHAR(4), @semestre VARCHAR(1), @opcao VARCHAR(20), @pais VARCHAR(1), @TipoDocumento INT
AS
BEGIN
    SET NOCOUNT ON;
    IF @opcao = 'Liberado'
        SELECT s.id_solicitacao, a.matricula, a.alunome, c.centro_str_cidade, d.codTokenDocumento,
               d.nomeArquivo, d.txtArquivo, d.dataAssinatura, t.TipoDocumentoNome
        FROM dbo.documentos_assinados d
        JOIN dbo.tbl_declaracao_matricula_historico s ON s.id_solicitacao = d.fk_id_solicitacao
        JOIN dbo.alunos a ON a.matricula = s.matricula
        JOIN dbo.centros c ON c.centro = a.centro
        JOIN dbo.tipo_documento t ON t.idTipoDocumento = d.idTipoDocumento
        WHERE (@ano = '0' OR s.ano = @ano) AND (@semestre = '0' OR s.semestre = @semestre) AND s.pais = @pais
          AND (@TipoDocumento = 0 OR d.idTipoDocumento = @TipoDocumento)
        ORDER BY d.dataAssinatura DESC;
    ELSE
        SELECT s.id_solicitacao, a.matricula, a.alunome, c.centro_str_cidade, s.data_solicitacao
        FROM dbo.tbl_declaracao_matricula_historico s
        JOIN dbo.alunos a ON a.matricula = s.matricula
        JOIN dbo.centros c ON c.centro = a.centro
        WHERE s.situacao = @opcao AND (@ano = '0' OR s.ano = @ano) AND (@semestre = '0' OR s.semestre = @semestre)
          AND s.pais = @pais
        ORDER BY s.data_solicitacao;
END
GO

-- Um código novo, único e em maiúsculas (o validador passa o digitado para maiúsculas)
CREATE PROCEDURE dbo.prcCodTokenDocumentoGerar
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @cod VARCHAR(20) = UPPER(LEFT(REPLACE(CONVERT(VARCHAR(36), NEWID()), '-', ''), 10));
    WHILE EXISTS (SELECT 1 FROM dbo.documentos_assinados WHERE codTokenDocumento = @cod)
        SET @cod = UPPER(LEFT(REPLACE(CONVERT(VARCHAR(36), NEWID()), '-', ''), 10));
    SELECT @cod AS codTokenDocumento;
END
GO

-- Registra o documento assinado (gravado em destinoPath com o nome do código) e libera a solicitação
CREATE PROCEDURE dbo.prcDocumentoAssinadoRegistrar
    @matricula VARCHAR(20), @ano VARCHAR(4), @semestre CHAR(1), @usuario INT, @codTokenDocumento VARCHAR(20),
    @fk_id_solicitacao INT, @txtArquivo NVARCHAR(200), @tipoDocumento INT
AS
BEGIN
    SET NOCOUNT ON;
    INSERT INTO dbo.documentos_assinados (codTokenDocumento, fk_id_solicitacao, idTipoDocumento, nomeArquivo, txtArquivo, usuarioAssinado)
    VALUES (@codTokenDocumento, @fk_id_solicitacao, @tipoDocumento, @codTokenDocumento, @txtArquivo, @usuario);
    UPDATE dbo.tbl_declaracao_matricula_historico
    SET situacao = 'Liberado', data_autorizacao = ISNULL(data_autorizacao, GETDATE()), usuario_liberacao = @usuario
    WHERE id_solicitacao = @fk_id_solicitacao AND matricula = @matricula AND ano = @ano AND semestre = @semestre;
END
GO

-- Documento assinado pelo código (validador, abrir um assinado)
CREATE PROCEDURE dbo.prcDeclaracaoAssinadaLista
    @codTokenDocumento VARCHAR(20)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT d.codTokenDocumento, d.nomeArquivo, d.txtArquivo, d.dataAssinatura, a.matricula, a.alunome, t.TipoDocumentoNome
    FROM dbo.documentos_assinados d
    JOIN dbo.tbl_declaracao_matricula_historico s ON s.id_solicitacao = d.fk_id_solicitacao
    JOIN dbo.alunos a ON a.matricula = s.matricula
    JOIN dbo.tipo_documento t ON t.idTipoDocumento = d.idTipoDocumento
    WHERE d.codTokenDocumento = @codTokenDocumento;
END
GO

-- Uma linha por período (turma) do aluno no semestre da solicitação
CREATE PROCEDURE dbo.PRC_DECLARACAO_MATRICULA_DADOS_ALUNOS
    @ano VARCHAR(4), @semestre VARCHAR(1), @matricula VARCHAR(20), @id_solicitacao INT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT a.alusex, ISNULL(t.turperiodo, 0) AS turperiodo, s.observacao_declaracao, s.data_autorizacao, a.curcod, a.centro
    FROM dbo.tbl_declaracao_matricula_historico s
    JOIN dbo.alunos a ON a.matricula = s.matricula
    LEFT JOIN dbo.turmas_alunos t ON t.matricula = s.matricula AND t.ano = s.ano AND t.semestre = s.semestre
    WHERE s.id_solicitacao = @id_solicitacao AND s.matricula = @matricula AND s.ano = @ano AND s.semestre = @semestre
    ORDER BY t.turperiodo;
END
GO

-- Dados do aluno para o cabeçalho do histórico escolar
CREATE PROCEDURE dbo.PROC_PAGINA_HISTORICO_IMPRESSAO_RSALUNO
    @matricula VARCHAR(20)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT a.formdescr AS FORMDESCR, a.alutipo_cod AS ALUTIPO_COD, c.centro_str_cidade, cu.curnom,
           si.desc_sit AS DESC_SIT, a.alucurric
    FROM dbo.alunos a
    JOIN dbo.centros c ON c.centro = a.centro
    JOIN dbo.cursos cu ON cu.curcod = a.curcod
    LEFT JOIN dbo.situacoes si ON si.alusituac = a.alusituac
    WHERE a.matricula = @matricula;
END
GO

-- Disciplinas cursadas pelo aluno no currículo
CREATE PROCEDURE dbo.ProcHistorico
    @matricula VARCHAR(20), @curriculo INT
AS
BEGIN
    SET NOCOUNT ON;
    SELECT d.discod AS DISCOD, d.disnom AS DISNOM, d.dissem AS DISSEM, h.hisalr AS HISALR, d.discre AS DISCRE,
           h.hissem AS Hissem, h.hisano AS Hisano, h.notcod AS NOTCOD, h.hisfal AS HISFAL
    FROM dbo.historico h
    JOIN dbo.disciplinas d ON d.discod = h.discod AND d.curriculo = @curriculo
    WHERE h.matricula = @matricula
    ORDER BY d.dissem, h.hisano, h.hissem, d.discod;
END
GO

-- Resposta da secretaria à observação do aluno (WindowObs)
CREATE PROCEDURE dbo.PRC_DECLARACAO_MATRICULA_INSERE_RESPOSTA_OBSERVACAO
    @ano VARCHAR(4), @sem VARCHAR(1), @matricula VARCHAR(20), @observacao NVARCHAR(1000), @id_solicitacao INT
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE dbo.tbl_declaracao_matricula_historico SET observacao_resposta = @observacao
    WHERE id_solicitacao = @id_solicitacao AND matricula = @matricula AND ano = @ano AND semestre = @sem;
END
GO

-- Observação impressa na declaração (WindowObs)
CREATE PROCEDURE dbo.PRC_DECLARACAO_MATRICULA_INSERE_OBSERVACAO_DECLARACAO
    @ano VARCHAR(4), @sem VARCHAR(1), @matricula VARCHAR(20), @observacao NVARCHAR(1000), @id_solicitacao INT
AS
BEGIN
    SET NOCOUNT ON;
    UPDATE dbo.tbl_declaracao_matricula_historico SET observacao_declaracao = @observacao
    WHERE id_solicitacao = @id_solicitacao AND matricula = @matricula AND ano = @ano AND semestre = @sem;
END
GO

INSERT INTO dbo.tipo_documento (idTipoDocumento, TipoDocumentoNome)
VALUES (1, N'Declaração de Matrícula'), (2, N'Histórico'), (3, N'Declaração de Formatura');
INSERT INTO dbo.situacoes (alusituac, desc_sit) VALUES ('FR', N'Formado');
GO
