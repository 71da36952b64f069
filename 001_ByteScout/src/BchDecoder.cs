/// <summary>
/// Исправление ошибок в кодовом слове по алгоритму Рида-Соломона.
/// </summary>
internal class BchDecoder {
    /// <summary>
    /// Number of nonzero field elements, 2^bits - 1, for example 255 for 8 bits. Every exponent sum
    /// below is reduced modulo this value.
    /// </summary>
    private readonly int fieldMax;
    private readonly int firstRoot;
    /// <summary>
    /// Coefficients of the field polynomial below its leading term, one entry per bit, lowest bit
    /// first.
    /// </summary>
    private readonly int[] polynomialBits = new int[13];
    /// <summary>
    /// Generator polynomial coefficients, lowest degree first. After BuildGenerator each entry
    /// holds the exponent of its coefficient, with -1 for zero.
    /// </summary>
    private readonly int[] generator;
    private readonly int fieldBits;
    private readonly int codeLength;
    private readonly int dataLength;
    /// <summary>
    /// Largest number of symbol errors that can be fixed: half the parity length, rounded down.
    /// </summary>
    private readonly int correctable;
    private readonly int parityCount;
    /// <summary>
    /// powers[i] is the bit pattern of the i-th power of the primitive element, and logs is its
    /// inverse. Because logs[0] is -1, most arrays in the decoder store exponents and use -1 to
    /// mean the zero element.
    /// </summary>
    private readonly int[] powers;
    private readonly int[] logs;
    /// <summary>
    /// Received symbols in reverse order, so index k is the coefficient of x^k when syndromes are
    /// evaluated. Decoding corrects this array in place.
    /// </summary>
    private readonly int[] word;
    /// <summary>
    /// Stays false until decoding either finds no error or applies every correction inside the
    /// word.
    /// </summary>
    private bool succeeded;
    private int errorCount;

    /// <summary>
    /// Получить кодовое слово после исправления.
    /// </summary>
    public int[] CorrectedWord {
        get {
            // Returns a reversed copy, which restores the order of the received array without
            // exposing the internal buffer.
            int[] result = new int[word.Length];

            System.Array.Copy(this.word, result, this.word.Length);
            System.Array.Reverse(result);

            return result;
        }
    }

    /// <summary>
    /// Получить, выполнилось ли исправление.
    /// </summary>
    public bool Succeeded {
        get {
            return this.succeeded;
        }
    }

    /// <summary>
    /// Получить количество найденных ошибок.
    /// </summary>
    public int ErrorCount {
        get {
            return this.errorCount;
        }
    }

    /// <summary>
    /// Подготовить таблицы поля и порождающий полином для исправления кодового слова.
    /// </summary>
    /// <param name="received">Массив неисправленного кодового слова.</param>
    /// <param name="parityLength">Количество проверочных символов.</param>
    /// <param name="bits">Разрядность поля.</param>
    /// <param name="polynomial">Неприводимый полином.</param>
    /// <param name="firstRootIndex">Показатель первого корня порождающего полинома.</param>
    public BchDecoder(int[] received, int parityLength, int bits, int polynomial, int firstRootIndex) {
        // Example: 26 symbols with parityLength 10 give dataLength 16, correctable 5 and
        // parityCount 10. An odd parityLength such as 7 gives 3 and 6, so one parity symbol takes
        // no part in the syndromes.
        codeLength = received.Length;
        dataLength = codeLength - parityLength;
        correctable = parityLength/2;
        parityCount = 2*correctable;
        fieldBits = bits;
        firstRoot = firstRootIndex;

        generator = new int[1 << (this.fieldBits + 2)];
        fieldMax = (1<<this.fieldBits) - 1;
        powers = new int[fieldMax + 1];
        logs = new int[fieldMax + 1];

        for (int bit = 0; bit < 10; bit++) {
            this.polynomialBits[bit] = ((polynomial & (1 << bit)) != 0) ? 1 : 0;
        }

        // The tables must exist before the generator is built, because BuildGenerator multiplies
        // through powers and logs.
        this.BuildTables();
        this.BuildGenerator();

        // The input is copied, so corrections never touch the caller's array.
        this.word = new int[received.Length];
        System.Array.Copy(received, this.word, this.word.Length);
        System.Array.Reverse(this.word);

        this.succeeded = false;
        this.errorCount = 0;
    }

    /// <summary>
    /// Builds powers by repeated multiplication by x modulo the field polynomial, and records the
    /// inverse mapping in logs.
    /// </summary>
    private void BuildTables() {
        int mask = 1;

        this.powers[this.fieldBits] = 0;

        // The first bits powers are single bits 1, 2, 4 and so on. The bits set in the polynomial
        // are gathered into powers[bits], which is the reduced form of x^bits.
        for (int i = 0; i < this.fieldBits; i++) {
            this.powers[i] = mask;
            this.logs[this.powers[i]] = i;

            if (this.polynomialBits[i] != 0) {
                this.powers[this.fieldBits] ^= mask;
            }

            mask <<= 1;
        }

        this.logs[this.powers[this.fieldBits]] = this.fieldBits;
        // mask now marks the top bit of a field element.
        mask >>= 1;

        // If the previous value has its top bit set, that bit is dropped, the rest is shifted, and
        // powers[bits] is xored in. Example: 3 bits with polynomial 0b1011 give 1, 2, 4, 3, 6, 7,
        // 5, where 7 = 3 xor ((6 xor 4) << 1).
        for (int i = this.fieldBits + 1; i < this.fieldMax; i++) {
            if (this.powers[i - 1] >= mask) {
                this.powers[i] = this.powers[this.fieldBits] ^ (this.powers[i - 1] ^ mask) << 1;
            } else {
                this.powers[i] = this.powers[i - 1] << 1;
            }

            this.logs[this.powers[i]] = i;
        }

        this.logs[0] = -1;
    }

    /// <summary>
    /// Multiplies out (x + a^firstRoot)(x + a^(firstRoot+1))... for parityLength factors, where a
    /// is the primitive element. Each round updates coefficients from the highest down, so each
    /// lower coefficient is still the old value when it is read.
    /// </summary>
    private void BuildGenerator() {
        this.generator[0] = this.powers[this.firstRoot];
        this.generator[1] = 1;

        for (int i = 2; i <= this.codeLength - this.dataLength; i++) {
            this.generator[i] = 1;

            for (int j = i - 1; j > 0; j--) {
                if (this.generator[j] != 0) {
                    // Multiplying a nonzero coefficient by the new root adds exponents; xoring in
                    // the next lower coefficient accounts for the shift up one degree.
                    this.generator[j] = this.generator[j - 1] ^ this.powers[(this.logs[this.generator[j]] + i + this.firstRoot - 1) % this.fieldMax];
                } else {
                    this.generator[j] = this.generator[j - 1];
                }
            }

            this.generator[0] = this.powers[(this.logs[this.generator[0]] + i + this.firstRoot - 1) % this.fieldMax];
        }

        // Converts the coefficients to exponent form; zero coefficients become -1.
        for (int i = 0; i <= this.codeLength - this.dataLength; i++) {
            this.generator[i] = this.logs[this.generator[i]];
        }
    }

    /// <summary>
    /// Computes syndromes, then finds the error locator with a Berlekamp-Massey iteration, finds
    /// its roots by trying every field element, and gets magnitudes by Forney's formula before
    /// xoring them into word. confidence is 1 when no error is found, 0 on any failure, and
    /// otherwise the unused share of the correction capacity.
    /// </summary>
    public void DecodeWithConfidence(out float confidence) {
        int[] discrepancy = new int[(1 << (this.fieldBits + 2)) + 10];
        int[] degree = new int[(1 << (this.fieldBits + 2)) + 10];
        int[] stepGap = new int[(1 << (this.fieldBits + 2)) + 10];
        int[] syndrome = new int[(1 << (this.fieldBits + 2)) + 10];
        int[] syndromeLog = new int[(1 << (this.fieldBits + 2)) + 10];
        int[] erasure = new int[(1 << (this.fieldBits + 1)) + 10];
        int[] roots = new int[(1 << (this.fieldBits + 1)) + 10];
        int[] locations = new int[(1 << (this.fieldBits + 1)) + 10];
        int[] errors = new int[(1 << (this.fieldBits + 2)) + 10];
        int[] register = new int[(1 << (this.fieldBits + 1)) + 10];
        int[] omega = new int[(1 << (this.fieldBits + 2)) + 10];
        int[] product = new int[(1 << (this.fieldBits + 2)) + 10];
        int[] derivative = new int[(1 << (this.fieldBits + 2)) + 10];
        confidence = 0f;

        int[][] locator = new int[this.fieldMax + 1][];
        for (int i = 0; i < locator.Length; i++) {
            locator[i] = new int[(1 << (this.fieldBits + 2)) + 10];
        }

        int count = 0;
        // Each syndrome evaluates the word at a^(j+firstRoot-1) by summing exponents log(word[k])
        // + (j+firstRoot-1)k. count tracks how many syndromes are nonzero.
        for (int j = 1; j <= this.parityCount; j++) {
            syndrome[j] = 0;
            for (int k = 0; k < this.codeLength; k++) {
                if (this.word[k] != 0) {
                    syndrome[j] ^= this.powers[(this.logs[this.word[k]] + (j + this.firstRoot - 1) * k) % this.fieldMax];
                }
            }

            if (syndrome[j] != 0) {
                count++;
            }

            syndrome[j] = this.logs[syndrome[j]];
        }

        // If every syndrome is zero the word is already a codeword, so nothing is corrected.
        if (count <= 0) {
            this.errorCount = 0;
            this.succeeded = true;
            confidence = 1f;
            return;
        }

        syndrome[0] = 0;
        erasure[0] = 0;
        for (int j = 1; j <= this.fieldMax - this.dataLength; j++) {
            syndromeLog[j] = syndrome[j];
        }

        discrepancy[0] = 0;
        discrepancy[1] = syndromeLog[1];

        // Row 0 is the initial locator in exponent form (constant exponent 0, other terms -1), and
        // row 1 is the constant 1 in plain form. Each row is converted to exponent form once the
        // step moves past it.
        locator[0][0] = 0;
        locator[1][0] = 1;
        for (int j = 1; j < this.parityCount; j++) {
            locator[0][j] = -1;
            locator[1][j] = 0;
        }

        degree[0] = 0;
        degree[1] = 0;
        // stepGap holds step minus locator degree. The update uses it to pick the earlier row with
        // the largest gap.
        stepGap[0] = -1;
        stepGap[1] = 0;

        int step = 0;

        if (0 < this.parityCount) {
            do {
                step++;

                // A discrepancy of -1 means zero, so the locator is carried over unchanged.
                if (discrepancy[step] == -1) {
                    degree[step + 1] = degree[step];
                    for (int j = 0; j <= degree[step]; j++) {
                        locator[step + 1][j] = locator[step][j];
                        locator[step][j] = this.logs[locator[step][j]];
                    }
                } else {
                    // Finds the latest earlier row with a nonzero discrepancy, then, among all
                    // earlier rows of that kind, the one with the largest stepGap.
                    int previous = step - 1;

                    while (discrepancy[previous] == -1 && previous > 0) {
                        previous--;
                    }

                    if (previous > 0) {
                        int candidate = previous;
                        do {
                            candidate--;
                            if (discrepancy[candidate] != -1 && stepGap[previous] < stepGap[candidate]) {
                                previous = candidate;
                            }
                        } while (candidate > 0);
                    }

                    // The new degree is the larger of the current degree and degree[previous] +
                    // step - previous.
                    if (degree[step] > degree[previous] + step - previous) {
                        degree[step + 1] = degree[step];
                    } else {
                        degree[step + 1] = degree[previous] + step - previous;
                    }

                    for (int j = 0; j < this.parityCount; j++) {
                        locator[step + 1][j] = 0;
                    }

                    // Adds x^(step-previous) times d_step/d_previous times the earlier locator,
                    // computing the products by adding and subtracting exponents.
                    for (int j = 0; j <= degree[previous]; j++) {
                        if (locator[previous][j] != -1) {
                            locator[step + 1][j + step - previous] = this.powers[(discrepancy[step] + this.fieldMax - discrepancy[previous] + locator[previous][j]) % this.fieldMax];
                        }
                    }

                    for (int j = 0; j <= degree[step]; j++) {
                        locator[step + 1][j] ^= locator[step][j];
                        locator[step][j] = this.logs[locator[step][j]];
                    }
                }

                stepGap[step + 1] = step - degree[step + 1];

                if (step < this.parityCount) {
                    // The next discrepancy is the next syndrome plus the sum of earlier syndromes
                    // times the new locator coefficients, stored as an exponent.
                    discrepancy[step + 1] = ((syndromeLog[step + 1] != -1) ? this.powers[syndromeLog[step + 1]] : 0);
                    for (int j = 1; j <= degree[step + 1]; j++) {
                        if (syndromeLog[step + 1 - j] != -1 && locator[step + 1][j] != 0) {
                            discrepancy[step + 1] ^= this.powers[(syndromeLog[step + 1 - j] + this.logs[locator[step + 1][j]]) % this.fieldMax];
                        }
                    }
                    discrepancy[step + 1] = this.logs[discrepancy[step + 1]];
                }
            } while (step < this.parityCount && degree[step + 1] <= this.parityCount / 2);
        }

        // step now points at the final locator row. A degree above correctable means too many
        // errors, and the method returns with Succeeded still false.
        step++;
        if (degree[step] > this.correctable) {
            return;
        }

        // Example: correctable 5 and a locator of degree 2 give confidence 0.6.
        confidence = (this.correctable - degree[step]) / (float) this.correctable;
        for (int j = 0; j <= degree[step]; j++) {
            locator[step][j] = this.logs[locator[step][j]];
        }

        for (int j = 1; j <= degree[step]; j++) {
            register[j] = locator[step][j];
        }

        int rootCount = 0;
        // Chien search: each pass adds k to the exponent of coefficient k, so pass j evaluates the
        // locator at a^j. A zero sum marks a root, and the error then lies at position fieldMax -
        // j.
        for (int j = 1; j <= this.fieldMax; j++) {
            int sum = 1;
            for (int k = 1; k <= degree[step]; k++) {
                if (register[k] != -1) {
                    register[k] = (register[k] + k)%this.fieldMax;
                    sum ^= this.powers[register[k]];
                }
            }

            if (sum != 0) {
                continue;
            }

            roots[rootCount] = j;
            locations[rootCount] = this.fieldMax - j;
            rootCount++;
        }

        // If the number of roots found differs from the locator degree, the locator cannot be
        // solved in this field and the word is left uncorrected.
        if (rootCount != degree[step]) {
            return;
        }

        // Setting the zeroth syndrome to exponent 0 makes omega the product of (1 + S(x)) and the
        // locator, truncated at degree parityCount.
        syndromeLog[0] = 0;
        for (int j = 1; j <= this.parityCount; j++) {
            omega[j] = 0;
        }

        for (int j = 0; j <= this.parityCount; j++) {
            for (int k = 0; k <= degree[step]; k++) {
                if (j + k <= this.parityCount && syndromeLog[j] != -1 && locator[step][k] != -1) {
                    omega[j + k] ^= this.powers[(syndromeLog[j] + locator[step][k])%this.fieldMax];
                }
            }
        }

        for (int j = 0; j <= this.parityCount; j++) {
            omega[j] = this.logs[omega[j]];
        }

        int termCount = degree[step];
        for (int j = 1; j <= termCount; j++) {
            product[j] = 0;
        }

        // erasure holds only the constant 1, so this single pass copies the locator into product.
        for (int j = 0; j <= 0; j++) {
            for (int k = 0; k <= degree[step]; k++) {
                if (erasure[j] != -1 && locator[step][k] != -1) {
                    product[j + k] ^= this.powers[(erasure[j] + locator[step][k])%this.fieldMax];
                }
            }
        }

        for (int j = 0; j <= termCount; j++) {
            product[j] = this.logs[product[j]];
        }

        for (int j = 0; j <= termCount; j++) {
            derivative[j] = -1;
        }

        // In characteristic 2 the formal derivative keeps only the odd-degree terms, each moved
        // down one degree.
        for (int j = 0; j <= termCount; j++) {
            if (j%2 != 0) {
                derivative[j - 1] = product[j];
            }
        }
        
        bool failed = false;

        // For each root, omega is evaluated at the root, scaled by a power of the location that
        // depends on firstRoot, and divided by the derivative value to give the error magnitude.
        for (int j = 0; j < termCount; j++) {
            errors[locations[j]] = 0;
            for (int k = 0; k <= this.parityCount; k++) {
                if (omega[k] != -1 && roots[j] != -1) {
                    errors[locations[j]] ^= this.powers[(omega[k] + k * roots[j]) % this.fieldMax];
                }
            }

            if (errors[locations[j]] != 0 && locations[j] != -1) {
                errors[locations[j]] = this.powers[(this.logs[errors[locations[j]]] + locations[j]*(2 - this.firstRoot + this.fieldMax))%this.fieldMax];
            }

            if (errors[locations[j]] != 0) {
                errors[locations[j]] = this.logs[errors[locations[j]]];

                int sum = 0;
                for (int k = 0; k <= termCount; k++) {
                    if (derivative[k] != -1 && roots[j] != -1) {
                        sum ^= this.powers[(derivative[k] + k*roots[j])%this.fieldMax];
                    }
                }

                errors[locations[j]] = this.powers[(errors[locations[j]] - this.logs[sum] + this.fieldMax)%this.fieldMax];

                // A location at or beyond the word length cannot be corrected and marks the decode
                // as failed. Corrections already applied at other positions stay in word.
                if (locations[j] < this.word.Length) {
                    this.word[locations[j]] ^= errors[locations[j]];
                } else {
                    failed = true;
                }
            }
        }

        // ErrorCount is set to the locator degree even when a location fails.
        this.errorCount = termCount;
        this.succeeded = !failed;
    }
}
