#define helpid100 100
#define helpid101 101
#define helpid102 102
#define helpid103 103
#define helpid104 104
#define helpid105 105
